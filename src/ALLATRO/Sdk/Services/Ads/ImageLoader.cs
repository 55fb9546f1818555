/*
 * Starts one coroutine per request that downloads the URL, then raises onImageLoaded with the key
 * and a sprite of the whole texture, or onImageFailedToLoad with the key alone. Listeners can tell
 * requests apart only by key.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ALLATRO.Sdk.Services.Ads
{
    /// <summary>
    /// Downloads ad images and hands each on as a sprite under the caller's key.
    /// </summary>
    public class ImageLoader : MonoBehaviour
    {
        public Action<string, Sprite> onImageLoaded;
        public Action<string> onImageFailedToLoad;

        public void GetImage(string key, string url, AdEnums.ImageType type)
        {
            // The image type is not used; every image is fetched the same way.
            StartCoroutine(Download(key, url));
        }

        IEnumerator Download(string key, string url)
        {
            using (WWW www = new WWW(url))
            {
                yield return www;
                if (www.error == null)
                {
                    Texture2D texture = www.texture;
                    if (onImageLoaded != null)
                    {
                        // The sprite covers the full texture, with its pivot at the centre.
                        onImageLoaded(key, Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
                    }
                }
                else if (onImageFailedToLoad != null)
                {
                    onImageFailedToLoad(key);
                }
            }
        }
    }
}
