/// <summary>
/// Vietnamese texts: the ten start-screen tips, in the order of the Chinese ones.
/// </summary>
public static class StringManager
{
    /// <summary>
    /// Being const, each text is copied into the code that uses it when that code is compiled.
    /// </summary>
    public const string Vn_Tip1 = "Dùng “Cứu tôi” để tiếp tục cuộc phiêu lưu";
    public const string Vn_Tip2 = "Khiên là thứ rất hữu ích";
    public const string Vn_Tip3 = "Bạn có thể đổi giữa tay trái và tay phải trong phần cài đặt";
    public const string Vn_Tip4 = "Bạn nên nâng cấp phi thuyền lên cấp cao hơn bằng nút nâng cấp.";
    public const string Vn_Tip5 = "Tìm thêm sức mạnh để làm nhiệm vụ nhanh hơn";
    public const string Vn_Tip6 = "Chơi mỗi ngày để nhận phần thưởng tuyệt vời";
    public const string Vn_Tip7 = "Đừng quên mở hộp quà trực tuyến";
    public const string Vn_Tip8 = "Nút chụp màn hình thú vị hơn";
    public const string Vn_Tip9 = "Điểm cao nhất là tổng điểm của tất cả các màn.";
    public const string Vn_Tip10 = "Nâng cấp phi thuyền để nó mạnh hơn";
}
