/*
 * Animates the _Tint colour of one assigned material through coroutines. Dip and Fade both go
 * through ResetScreenTintRoutine, which stops the running coroutine before starting the new one,
 * so only the latest request animates and an interrupted one never calls its callbacks. Fade lerps
 * to a colour with a given alpha. Dip lerps to a colour, calls onMidPoint, lerps to that colour at
 * zero alpha, then calls onComplete. The colour read on enable is written back on disable.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ElreTix
{
    public class ScreenTint : Singleton<ScreenTint>
    {
        /// <summary>
        /// Writing Tint also pushes the colour to the material when it has a _Tint property; reads
        /// return the cached field, not the material's value.
        /// </summary>
        private Color Tint
        {
            get { return tint; }
            set
            {
                tint = value;

                if (Material != null && Material.HasProperty("_Tint"))
                    Material.SetColor("_Tint", Tint);
            }
        }

        [Header("Assignment")]
        [SerializeField] private Material Material;

        [Header("Awake Settings")]
        public bool StartTinted;

        public bool StartFading;
        [HideInInspector] public float StartFadeDelayTime;

        private Color tint;

        private Color DefaultColor;

        private IEnumerator IEScreenTint;

        private void OnEnable()
        {
            if (Material)
                DefaultColor = Material.GetColor("_Tint");
        }

        private void OnDisable()
        {
            Tint = DefaultColor;
        }

        private IEnumerator Start()
        {
            if (Material)
            {
                //Apply Settings
                if (StartTinted)
                {
                    // Tint is loaded from the material first so that the next line keeps its RGB
                    // and only forces alpha to 1.
                    Tint = Material.GetColor("_Tint");
                    Tint = new Color(Tint.r, Tint.g, Tint.b, 1);
                }

                // The delay runs whether or not StartFading is set; with StartFading, Fade(0, 1)
                // then fades to transparent black over one second.
                yield return new WaitForSeconds(StartFadeDelayTime);

                if (StartFading)
                {
                    Fade(0, 1);
                }
            }
        }

        #region Control Interface

        public void Dip(float seconds = 1, Action onMidPoint = null, Action onComplete = null, Color? color = null, float midDelay = 0.1f)
        {
            ResetScreenTintRoutine(IEScreenDip(seconds, onMidPoint, onComplete, color, midDelay));
        }

        public void Fade(float alpha, float seconds = 1, Action onComplete = null, Color? color = null)
        {
            ResetScreenTintRoutine(IEScreenFade(alpha, seconds, onComplete, color));
        }

        private void ResetScreenTintRoutine(IEnumerator routine)
        {
            if (IEScreenTint != null)
                StopCoroutine(IEScreenTint);

            IEScreenTint = routine;
            StartCoroutine(IEScreenTint);
        }
        #endregion

        #region ScreenTint Coroutine
        private IEnumerator IEScreenFade(float alpha, float seconds, Action onComplete, Color? color)
        {
            if (!Material)
                yield break;

            Color initialTint = Material.GetColor("_Tint");
            Color TargetColor = color.HasValue ? color.Value : Color.black;

            TargetColor.a = alpha;

            float delta = 0;
            while (true)
            {
                // Progress is a fraction of seconds: at 60 frames per second with seconds = 1,
                // delta gains about 0.017 a frame, so the fade takes about 60 frames. Color.Lerp
                // clamps the value, and the last frame snaps to TargetColor.
                delta += Time.deltaTime / seconds;
                Tint = Color.Lerp(initialTint, TargetColor, delta);

                //Forward Complete
                if (delta >= 1)
                {
                    Tint = TargetColor;

                    if (onComplete != null)
                        onComplete();

                    break;
                }

                yield return null;
            }
        }

        private IEnumerator IEScreenDip(float seconds, Action onMidPoint, Action onComplete, Color? color, float midDelay = 0.1f)
        {
            if (!Material)
                yield break;

            Color initialTint = Material.GetColor("_Tint");
            var TargetColor = color.HasValue ? color.Value : Color.black;

            float delta = 0;
            bool Forward = true;
            while (true)
            {
                delta += Time.deltaTime * (Forward ? 1 : -1) / seconds;
                Tint = Color.Lerp(initialTint, TargetColor, delta);

                //Midpoint
                if (delta >= 1)
                {
                    Forward = !Forward;
                    Tint = TargetColor;
                    // From here delta counts down from 1, so the lerp runs from the full colour at
                    // 1 to the same colour at zero alpha at 0.
                    initialTint = new Color(TargetColor.r, TargetColor.g, TargetColor.b, 0);

                    // The two end-of-frame waits let the fully tinted frame finish rendering
                    // before onMidPoint runs.
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();

                    if (onMidPoint != null)
                        onMidPoint();

                    // Any overshoot past 1 is dropped, so the return leg starts at full tint.
                    delta = 1;
                    yield return new WaitForSeconds(midDelay);
                }

                //End Point
                if (delta < 0)
                {
                    // Ends on transparent black, Color.clear, rather than on the lerp's last
                    // value.
                    Tint = Color.clear;

                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();

                    if (onComplete != null)
                        onComplete();
                    break;
                }

                yield return null;
            }
        }
        #endregion
    }
}
