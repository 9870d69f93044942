/*
 * Stand-in for the engine's Camera (old generation, with `isOrthoGraphic`): the view settings the
 * code sets, the projection of world points to screen pixels, and Camera.main, the first enabled
 * camera on an active object tagged "MainCamera" in the scene.
 */
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int cullingMask { get; set; } = -1;

        public bool isOrthoGraphic { get; set; }

        public float depth { get; set; }

        public float fieldOfView { get; set; } = 60f;

        public float orthographicSize { get; set; } = 5f;

        /// <summary>The viewport, as fractions of the screen.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The shader that replaces every material's while this camera renders, or null.</summary>
        internal Shader replacementShader { get; private set; }

        /// <summary>The texture this camera renders into instead of the screen, or null.</summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary>Renders the camera once; nothing is drawn in this stand-in.</summary>
        public void Render() { }

        public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; }

        public void ResetReplacementShader() { replacementShader = null; }

        public static Camera main
        {
            get
            {
                foreach (var root in GameObject.s_Roots)
                    foreach (var cam in root.GetComponentsInChildren<Camera>())
                        if (cam.isActiveAndEnabled && cam.gameObject.tag == "MainCamera")
                            return cam;
                return null;
            }
        }

        /// <summary>Screen pixels of a world point (origin bottom-left); z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = InverseRotate(transform.rotation, position - transform.position);
            float w = rect.width * Screen.width, h = rect.height * Screen.height;
            float half_h = isOrthoGraphic ? orthographicSize : p.z * (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0);
            float half_w = half_h * w / h;
            return new Vector3(rect.x * Screen.width + (p.x / half_w + 1f) * 0.5f * w,
                               rect.y * Screen.height + (p.y / half_h + 1f) * 0.5f * h, p.z);
        }

        /// <summary>Turns v by the inverse of q (its conjugate).</summary>
        static Vector3 InverseRotate(Quaternion q, Vector3 v)
        {
            float x = -q.x, y = -q.y, z = -q.z, w = q.w;
            float tx = 2f * (y * v.z - z * v.y), ty = 2f * (z * v.x - x * v.z), tz = 2f * (x * v.y - y * v.x);
            return new Vector3(v.x + w * tx + (y * tz - z * ty), v.y + w * ty + (z * tx - x * tz), v.z + w * tz + (x * ty - y * tx));
        }
    }
}
