using UnityEngine;

namespace ElreTix
{
    public static class TextureExtensions
    {
        /// <summary>
        /// Fills every pixel with the colour and returns the same texture.
        /// </summary>
        public static Texture2D FillColor(this Texture2D texture, Color color)
        {
            var pixels = texture.GetPixels();
            for (var i = 0; i < pixels.Length; i++)
                pixels[i] = color;

            texture.SetPixels(pixels);
            texture.Apply();
            return texture;
        }
    }
}
