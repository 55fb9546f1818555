namespace ALLATRO.Sdk.Services.Ads
{
    /// <summary>
    /// The ad server's answer: code 0 with data, or a positive error code.
    /// </summary>
    public class ServerResponse<T>
    {
        public int code;
        public T data;
    }

    public static class AdEnums
    {
        public enum ImageType
        {
            ICON,
            POPUP
        }
    }
}
