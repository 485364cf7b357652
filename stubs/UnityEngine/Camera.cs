// Stand-in for the Unity engine: the perspective camera and its screen/world mapping.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private Rect? m_PixelRect;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }

        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindAll(typeof(Camera), false))
                {
                    var cam = (Camera)o;
                    if (cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
                }
                return null;
            }
        }

        // Follows the screen size until a script sets it.
        public Rect pixelRect
        {
            get { return m_PixelRect ?? new Rect(0f, 0f, Screen.width, Screen.height); }
            set { m_PixelRect = value; }
        }

        /// <summary>
        /// This stub always projects in perspective, from fieldOfView and the aspect of pixelRect,
        /// unlike Unity, where a camera can also be orthographic and a script can set its aspect.
        /// </summary>
        private void Frustum(out Rect rect, out float tanHalfY, out float aspect)
        {
            rect = pixelRect;
            tanHalfY = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            aspect = rect.height > 0f ? rect.width / rect.height : 1f;
        }

        // The ray starts on the near clip plane, as Unity's does, and points away from the camera's position.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect rect; float tanHalfY, aspect;
            Frustum(out rect, out tanHalfY, out aspect);
            float nx = rect.width > 0f ? (position.x - rect.x) / rect.width * 2f - 1f : 0f;
            float ny = rect.height > 0f ? (position.y - rect.y) / rect.height * 2f - 1f : 0f;
            Vector3 local = new Vector3(nx * tanHalfY * aspect, ny * tanHalfY, 1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect rect; float tanHalfY, aspect;
            Frustum(out rect, out tanHalfY, out aspect);
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z;
            float w = Mathf.Abs(z) < 1e-7f ? (z < 0f ? -1e-7f : 1e-7f) : z;
            float nx = local.x / (w * tanHalfY * aspect);
            float ny = local.y / (w * tanHalfY);
            return new Vector3(rect.x + (nx + 1f) * 0.5f * rect.width, rect.y + (ny + 1f) * 0.5f * rect.height, z);
        }
    }
}
