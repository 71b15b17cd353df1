using UnityEngine;
using UnityEngine.UI;

namespace ElreTix
{
    /// <summary>
    /// Helpers that the hotspot animations apply their eased values with.
    /// </summary>
    public abstract class AnimatedHotspot<T> : Hotspot<T> where T : MappedData
    {
        /// <summary>
        /// Gives the image its own copy of its material, so property changes stay on this hotspot.
        /// </summary>
        protected void InstanceImage(Image image)
        {
            image.material = new Material(image.material);
        }

        protected void SetMaterialProperty(Image image, string property, float value)
        {
            image.material.SetFloat(property, value);
        }

        protected void SetImageVertexAlpha(Image image, float alpha)
        {
            SetGraphicAlpha(image, alpha);
        }

        protected void SetTextVertexAlpha(Text text, float alpha)
        {
            SetGraphicAlpha(text, alpha);
        }

        protected void SetRectSize(RectTransform rectTransform, Vector2 size)
        {
            rectTransform.sizeDelta = size;
        }

        protected void SetRectScale(RectTransform rectTransform, Vector2 scale)
        {
            rectTransform.localScale = new Vector3(scale.x, scale.y, 1);
        }

        private static void SetGraphicAlpha(Graphic graphic, float alpha)
        {
            var color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
    }
}
