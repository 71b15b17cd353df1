using UnityEngine;

namespace ElreTix
{
    /// <summary>
    /// Easing curves over 0..1; each takes 0 to 0 and 1 to 1.
    /// </summary>
    public static class Easing
    {
        public static float Linear(float t)
        {
            return t;
        }

        public static float QuadEaseOut(float t)
        {
            return t * (2 - t);
        }

        public static float QuintEaseInOut(float t)
        {
            return t < 0.5f ? 16 * t * t * t * t * t : 1 - Mathf.Pow(2 - 2 * t, 5) / 2;
        }

        public static float ExpoEaseInOut(float t)
        {
            if (t <= 0 || t >= 1)
                return t <= 0 ? 0 : 1;

            return t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : 1 - Mathf.Pow(2, 10 - 20 * t) / 2;
        }

        /// <summary>
        /// Overshoots and settles in one and a half swings, each a fraction of the last.
        /// </summary>
        public static float ElasticEaseOutDampened(float t)
        {
            if (t <= 0 || t >= 1)
                return t <= 0 ? 0 : 1;

            return 1 - Mathf.Pow(2, -10 * t) * Mathf.Cos(3 * Mathf.PI * t);
        }
    }
}
