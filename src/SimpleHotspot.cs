/*
 * Drives a pooled link marker with two eased animations on shader properties. Activation grows a
 * ring and the collider, with an elastic overshoot when showing and a smooth ease when hiding.
 * Hover fills the marker over 2.5, and that hover-in animation carries TriggerHotspot, which moves
 * to the linked media. OnInputForce triggers the link at once. After deactivation, the marker is
 * returned through ReturnToPool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ElreTix
{

    public class SimpleHotspot : AnimatedHotspot<HotspotLinkData>, IPooledObject<SimpleHotspot>
    {
        [SerializeField]
        private Image HotspotImage;

        [SerializeField]
        private RectTransform ColliderTransform;

        public Action<SimpleHotspot> ReturnToPool { get; set; }

        IEnumerator IEHoveredRoutine;
        Ref<float> hoveredAlphaRef = null;
        /// <summary>
        /// Created lazily from HoveredAlpha and reused, so every hover animation is passed the same
        /// Ref.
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
                if (base.IsHovered != value)
                {
                    base.IsHovered = value;

                    Action cached = null;
                    // Only hovering in gets TriggerHotspot as its final argument. Hovering out
                    // passes null, so a fill cut short triggers nothing through that argument.
                    if (base.IsHovered)
                    {
                        cached = TriggerHotspot;
                    }

                    // Filling in takes 2.5 and emptying takes 0.2.
                    ResetRoutine(ref IEHoveredRoutine, IEEasedAnimation(base.IsHovered, HoveredAlphaRef
                        , new[] { new AnimatedCommand()
                        {
                            ApplyAction = (v) =>
                            {
                                SetMaterialProperty(HotspotImage, "_FillValue", v);
                            },
                            Easing = Easing.QuadEaseOut
                        }
                    }, base.IsHovered ? 2.5f : .2f, cached));
                }
            }
        }

        IEnumerator IEActiveRoutine;
        Ref<float> activeAlphaRef = null;
        Ref<float> ActiveAlphaRef
        {
            get
            {
                if(activeAlphaRef == null)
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

                    Action cached = null;
                    // Only deactivation gets the action that hands this marker back to the pool.
                    // ReturnToPool must be set.
                    if (!base.IsActive)
                    {
                        cached = () =>
                        {
                            ReturnToPool(this);
                        };
                    }

                    // The elastic overshoot is used only when showing. Hiding switches to
                    // QuintEaseInOut.
                    Func<float,float> Ease = Easing.ElasticEaseOutDampened;

                    if (!base.IsActive)
                    {
                        Ease = Easing.QuintEaseInOut;
                    }
                    ResetRoutine(ref IEActiveRoutine, IEEasedAnimation(base.IsActive, ActiveAlphaRef
                        , new[] { new AnimatedCommand()
                        {
                            ApplyAction = (v) =>
                            {
                                // The outer radius reaches 0.75 at v = 1.
                                SetMaterialProperty(HotspotImage, "_RingOuterRadius", v * 3f / 4f);
                            },
                            Easing = Ease
                        }, new AnimatedCommand()
                        {
                            ApplyAction = (v) =>
                            {
                                // The inner radius stays 0.1 inside the outer one: 0.65 at v = 1
                                // and -0.1 at v = 0. Its easing input is shifted back by 0.02, so
                                // the inner edge trails the outer edge.
                                SetMaterialProperty(HotspotImage, "_RingInnerRadius", v * 3f / 4f - 0.1f);
                            },
                            Easing = (t) => Ease(t - 0.02f)
                        }, new AnimatedCommand()
                        {
                            ApplyAction = (v) =>
                            {
                                // The collider scales linearly from zero, matching the zero scale
                                // set in Initialise.
                                SetRectScale(ColliderTransform, Vector2.one * v);
                            },
                            Easing = Easing.Linear
                        }
                    }, base.IsActive ? 1.5f : 0.5f, cached));
                }
            }
        }

        /// <summary>
        /// The collider starts at zero size and grows only through the activation animation.
        /// </summary>
        protected override void Initialise()
        {
            base.Initialise();

            InstanceImage(HotspotImage);
            SetRectScale(ColliderTransform, Vector2.zero);
        }

        protected void TriggerHotspot()
        {
            // Nothing happens when no data or target entity is assigned.
            if (CastData != null && CastData.TargetEntity != null)
            {
                Singleton<MediaEntityManagerUtility>.Instance.TransitionToMedia(CastData.TargetEntity, false);
            }
        }

        /// <summary>
        /// A forced input triggers the link at once, without waiting for the hover fill.
        /// </summary>
        protected override void OnInputForce()
        {
            base.OnInputForce();
            TriggerHotspot();
        }
    }
}
