using UnityEngine;

namespace ElreTix
{
    public class ImprovedMouseLook : MonoBehaviour
    {
        private Vector2 _mouseAbsolute;
        private Vector2 _smoothMouse;

        [Header("Parameters")]
        [SerializeField]
        private bool RequireRMB;
        /// <summary>
        /// A y of 180 limits pitch to ±90 degrees; 360 or more disables the clamp.
        /// </summary>
        private Vector2 clampInDegrees = new Vector2(360, 180);
        private Vector2 sensitivity = new Vector2(0.1f, 0.125f);
        private Vector2 smoothing = new Vector2(10, 10);
        public Vector2 targetDirection;

        [Header("Cursor Locking")]
        [SerializeField]
        private CursorLockMode LockMode;
        [SerializeField]
        private bool HideCursor;

        [SerializeField]
        private float Smoothing = 1;
        [SerializeField]
        private float Sensitivity = 1;
        
        [Header("Enabled Settings")]
        [SerializeField]
        private bool EnableInEditor = true;
        [SerializeField]
        private bool EnableInBuild;
        

        private void Awake()
        {
            // The multipliers are applied once here, so changing Smoothing or Sensitivity at
            // runtime does not rescale. The Smoothing > 0 test in Update still reads the live
            // field.
            smoothing *= Smoothing;
            sensitivity *= Sensitivity;

            // Set up for .Enabled
            enabled = Application.isEditor ? EnableInEditor : EnableInBuild;

            // Cursor setup for locking the mouse
            Cursor.lockState = LockMode;
            Cursor.visible = !HideCursor;
        }

        private void OnEnable()
        {
            // Rotation is rebuilt from this base orientation plus the accumulated offset, so
            // re-enabling starts from the current rotation.
            targetDirection = transform.localRotation.eulerAngles;
            _mouseAbsolute = Vector2.zero;
        }

        private void Update()
        {
            var targetOrientation = Quaternion.Euler(targetDirection);


            // Raw per-frame deltas with no Time.deltaTime scaling, so turn speed follows mouse
            // travel rather than time.
            var mouseDelta = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
            if (RequireRMB == true)
            {
                if (!Input.GetMouseButton(1))
                    mouseDelta = Vector2.zero;
            }

            // Smoothing
            if (Smoothing > 0)
            {
                // scale input against the sensitivity setting and multiply that against the smoothing value
                mouseDelta = Vector2.Scale(mouseDelta, new Vector2(sensitivity.x * smoothing.x, sensitivity.y * smoothing.y));

                // interpolate mouse movement over time to apply smoothing delta
                _smoothMouse.x = Mathf.Lerp(_smoothMouse.x, mouseDelta.x, 1f / smoothing.x);
                // Each frame moves 1/smoothing of the way toward the target. The delta was already
                // multiplied by smoothing, so with sensitivity 0.1 and smoothing 10, input 1
                // settles at 1 degree per frame.
                _smoothMouse.y = Mathf.Lerp(_smoothMouse.y, mouseDelta.y, 1f / smoothing.y);

                // find the absolute mouse movement value from point zero
                _mouseAbsolute += _smoothMouse;
            }
            else
            {
                // Add unscaled input delta
                _mouseAbsolute += mouseDelta;
            }

            // Vertical rotation
            var xRotation = Quaternion.AngleAxis(-_mouseAbsolute.y, targetOrientation * Vector3.right);
            // Pitch is applied about the base orientation's right axis and replaces the rotation
            // rather than adding to it.
            transform.localRotation = xRotation;
            // Clamp pitch so inversion isnt possible
            if (clampInDegrees.y < 360)
            {
                _mouseAbsolute.y = Mathf.Clamp(_mouseAbsolute.y, -clampInDegrees.y * 0.5f, clampInDegrees.y * 0.5f);
            }

            // Horizontal rotation
            transform.localRotation *= targetOrientation;

            // Find horizontal mouse delta by projecting the world forward (transform z facing direction) onto the object exisiting within local forward space (camera)
            var yRotation = Quaternion.AngleAxis(_mouseAbsolute.x, transform.InverseTransformDirection(Vector3.up));
            // Yaw uses world up expressed in local space, so turning stays level whatever the
            // pitch.
            transform.localRotation *= yRotation;
        }
    }
}
