// Stand-in for the Unity engine's UI and event system, which cannot run here: graphics keep their
// colour and material, and Text measures its height from a plain glyph width and line height.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// Never null: a graphic given none has a default material of its own.
        /// </summary>
        public Material material { get; set; } = new Material();

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        private const float GlyphWidth = 10, LineHeight = 20;

        public string text { get; set; } = "";

        /// <summary>
        /// The height of the text wrapped at word breaks to the width of its rect.
        /// </summary>
        public float preferredHeight
        {
            get
            {
                var perLine = Math.Max(1, (int)(rectTransform.sizeDelta.x / GlyphWidth));
                var lines = 0;

                foreach (var paragraph in text.Split('\n'))
                {
                    var used = 0;
                    lines++;
                    foreach (var word in paragraph.Split(' '))
                    {
                        if (used > 0 && used + 1 + word.Length > perLine)
                        {
                            lines++;
                            used = 0;
                        }
                        used += (used > 0 ? 1 : 0) + word.Length;
                    }
                }
                return lines * LineHeight;
            }
        }

        /// <summary>
        /// The layout is measured when preferredHeight is read, so there is nothing to prepare.
        /// </summary>
        public void CalculateLayoutInputHorizontal()
        {
        }

        public void CalculateLayoutInputVertical()
        {
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
