// Stand-in for Unity's Camera: an orthographic view centered on its transform's position (no rotation) over the
// Screen's size; maps points between world, viewport and screen with plain maths. Camera.main is the first
// enabled camera on an active object.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        float size = 5f;

        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam.enabled) return cam;
                return null;
            }
        }

        public float orthographicSize { get => size; set => size = value; }

        /// World to 0..1 across the view; z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float height = 2f * size, width = height * Screen.width / Screen.height;
            return new Vector3(d.x / width + 0.5f, d.y / height + 0.5f, d.z);
        }

        internal Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float height = 2f * size, width = height * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width - 0.5f) * width, c.y + (position.y / Screen.height - 0.5f) * height, c.z + position.z);
        }
    }
}
