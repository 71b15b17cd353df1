/*
 * Before this camera renders, sets the global shader float _Eye: 1 for Left, 0 for Right.
 */
using UnityEngine;

namespace ElreTix
{
    public class StereoEye : MonoBehaviour
    {
        public enum Eyes { Left, Right };
        public Eyes Eye;

        private void OnPreRender()
        {
            Shader.SetGlobalFloat("_Eye", (int)Eyes.Right - (int)Eye);
        }
    }
}
