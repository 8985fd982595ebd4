// Stand-in for UnityEngine.Camera and Handheld: a camera that draws nothing and maps screen and
// world points orthographically around its position (rotation ignored).
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public float depth;
        public RenderTexture targetTexture;
        /// <summary>The viewport, normalized (0..1) on the screen.</summary>
        public Rect rect = new Rect(0, 0, 1, 1);

        static Camera[] Active() => Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();

        /// <summary>The first active camera tagged MainCamera, else the first active camera.</summary>
        public static Camera main { get { var all = Active(); return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault(); } }
        public static Camera[] allCameras => Active();
        public static int allCamerasCount => Active().Length;

        /// <summary>
        /// Both give the full screen size even when rect or targetTexture narrow the view. Unity
        /// gives the camera's own pixel size.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

        // World units per screen pixel: the screen's height spans 2 * orthographicSize.
        float Unit => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * Unit, p.y + (position.y - Screen.height / 2f) * Unit, p.z + position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3((position.x - p.x) / Unit + Screen.width / 2f, (position.y - p.y) / Unit + Screen.height / 2f, position.z - p.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
    }

    public static class Handheld
    {
        /// <summary>
        /// Only a log line is written; Unity vibrates the device.
        /// </summary>
        public static void Vibrate() => Debug.Log("[device] vibrate");
    }
}
