/*
 * Drives a pooled message marker through two independent eased animations. Hovering cross-fades
 * the icon out and the message in while the content box grows to fit the text. Activation scales
 * the marker in and out. After deactivation finishes, the marker is handed back through
 * ReturnToPool. AssignData measures the message height, and the hover animation sizes the box from
 * that value, so AssignData must run before the first hover.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElreTix
{

    public class MessageHotspot : AnimatedHotspot<MessageData>, IPooledObject<MessageHotspot>
    {
        [SerializeField]
        private RectTransform ActiveTransform;

        [SerializeField]
        private RectTransform ContentTransform;

        [SerializeField]
        private Image BackgroundImage;

        [SerializeField]
        private Image IconImage;

        [SerializeField]
        private Text MessageText;

        public Action<MessageHotspot> ReturnToPool { get; set; }

        IEnumerator IEHoveredRoutine;
        Ref<float> hoveredAlphaRef = null;
        /// <summary>
        /// Created on first use from HoveredAlpha, then reused, so every hover animation is given
        /// the same Ref object unless the setter replaces it.
        /// </summary>
        Ref<float> HoveredAlphaRef
        {
            get
            {
                if(hoveredAlphaRef == null)
                {
                    hoveredAlphaRef = new Ref<float>(HoveredAlpha);
                }
                return hoveredAlphaRef;
            }
            set { hoveredAlphaRef = value; }
        }
        float HoveredAlpha;
        protected override bool IsHovered
        {
            get { return base.IsHovered; }
            set
            {
                // Setting the same state again does nothing, so a running animation is not
                // restarted.
                if (base.IsHovered != value)
                {
                    base.IsHovered = value;

                    // ResetRoutine replaces any hover routine still held in IEHoveredRoutine. Both
                    // directions take 0.8, and no completion action is passed.
                    ResetRoutine(ref IEHoveredRoutine, IEEasedAnimation(base.IsHovered, HoveredAlphaRef
                    , new[] { new AnimatedCommand()
                    {
                        ApplyAction = (v) =>
                        {
                            SetImageVertexAlpha(BackgroundImage, v);
                            SetTextVertexAlpha(MessageText, v);
                            // The icon fades opposite to the background and text, so it shows
                            // while the message is hidden.
                            SetImageVertexAlpha(IconImage, 1 - v);
                        },
                        Easing = Easing.QuintEaseInOut

                    }, new AnimatedCommand()
                    {
                        ApplyAction = (v) =>
                        {
                            // Its easing clamps t * 2, so any t of 0.5 or more already gives the
                            // end value QuintEaseInOut(1).
                            SetImageVertexAlpha(IconImage, 1 - v);
                        },
                        Easing = (t) => Easing.QuintEaseInOut(Mathf.Clamp01(t * 2))

                    }, new AnimatedCommand()
                    {
                        ApplyAction = (v) =>
                        {
                            // The width goes from 100 to 500, and the height from 100 to max(100,
                            // text height + 80). For example, with a text height of 60 and v =
                            // 0.5, the size is (300, 50 + 70) = (300, 120).
                            SetRectSize(ContentTransform, new Vector2(100 + 400 * v, 100 - 100 * v +  Mathf.Max(100, MessageTextHeight + 80) * v));
                        },
                        Easing = Easing.ExpoEaseInOut

                    }
                    }, base.IsHovered ? 0.8f : .8f, null));
                }
            }
        }

        IEnumerator IEActiveRoutine;
        Ref<float> activeAlphaRef = null;
        Ref<float> ActiveAlphaRef
        {
            get
            {
                if (activeAlphaRef == null)
                {
                    activeAlphaRef = new Ref<float>(ActiveAlpha);
                }
                return activeAlphaRef;
            }
            set { activeAlphaRef = value; }
        }
        float ActiveAlpha;
        protected override bool IsActive
        {
            get { return base.IsActive; }
            set
            {
                if (base.IsActive != value)
                {
                    base.IsActive = value;

                    // Only deactivation gets a completion action, and ReturnToPool must be
                    // assigned by then or invoking it throws.
                    Action cached = null;
                    if (!base.IsActive)
                    {
                        cached = () =>
                        {
                            ReturnToPool(this);
                        };
                    }

                    // The scale animation takes 1 to show and 0.5 to hide.
                    ResetRoutine(ref IEActiveRoutine, IEEasedAnimation(base.IsActive, ActiveAlphaRef
                    , new[] { new AnimatedCommand()
                    {
                        ApplyAction = (v) =>
                        {
                            SetRectScale(ActiveTransform, Vector2.one * v);
                        },
                        Easing = Easing.QuintEaseInOut

                    }
                    }, base.IsActive ? 1f : 0.5f, cached));
                }
            }
        }

        float MessageTextHeight;

        /// <summary>
        /// The background and text start fully transparent, so they appear only through the hover
        /// animation.
        /// </summary>
        protected override void Initialise()
        {
            base.Initialise();

            InstanceImage(BackgroundImage);
            SetImageVertexAlpha(BackgroundImage, 0);
            SetTextVertexAlpha(MessageText, 0);
        }

        /// <summary>
        /// Lays out the text at a fixed width of 400 and reads the resulting preferredHeight. The
        /// hover animation uses that height to size the content box.
        /// </summary>
        public override void AssignData(MessageData data)
        {
            base.AssignData(data);

            MessageText.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            MessageText.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            // The text is given a temporary 400-wide box so its height is measured for that width.
            MessageText.rectTransform.sizeDelta = new Vector2(400, 10);

            MessageText.text = data.Message;


            // The layout inputs are recalculated before preferredHeight is read, so the new text
            // is counted.
            MessageText.CalculateLayoutInputHorizontal();
            MessageText.CalculateLayoutInputVertical();

            MessageTextHeight = MessageText.preferredHeight;

            MessageText.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            MessageText.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            MessageText.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            MessageText.rectTransform.anchoredPosition = new Vector2(0, 0);
            // The measured height is kept so the text box fits the wrapped message, centred in its
            // parent.
            MessageText.rectTransform.sizeDelta = new Vector2(400, MessageTextHeight);
        }
    }
}
