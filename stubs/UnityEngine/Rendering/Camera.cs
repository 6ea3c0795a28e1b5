// Stand-in for UnityEngine's Camera, Canvas, CanvasGroup, Gizmos and QualitySettings (and UnityEngine.Rendering's SortingGroup): plain state; the camera converts points by its transform, size and the Screen size.
using System.Linq;

namespace UnityEngine
{
    // Screen points: x and y in pixels from the bottom left, z the distance in front of the camera. The camera looks
    // along its transform's forward; orthographic cameras span orthographicSize up and down from the centre,
    // perspective ones widen with fieldOfView.
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// In Unity the pixel size is the camera's viewport-rect share of its target. With no
        /// viewport rect here, it is always the whole target texture or Screen.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float HalfHeight(float distance) => orthographic ? orthographicSize : Mathf.Abs(distance) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z), scale = pixelHeight > 0 ? half / (pixelHeight * 0.5f) : 0f;
            var t = transform;
            return t.position + t.right * ((position.x - pixelWidth * 0.5f) * scale) + t.up * ((position.y - pixelHeight * 0.5f) * scale) + t.forward * position.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var d = position - t.position;
            float z = Vector3.Dot(d, t.forward), half = HalfHeight(z);
            float scale = half > 0f ? pixelHeight * 0.5f / half : 0f;
            return new Vector3(pixelWidth * 0.5f + Vector3.Dot(d, t.right) * scale, pixelHeight * 0.5f + Vector3.Dot(d, t.up) * scale, z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(ViewportToScreenPoint(position));
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get => a; set => a = Mathf.Clamp01(value); }
        float a = 1f;
        public bool interactable { get; set; } = true;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// These draw calls do nothing here, while Unity draws the shapes in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class QualitySettings
    {
        static QualitySettings() { Engine.Resetting += () => vSyncCount = 1; }
        public static int vSyncCount { get; set; } = 1;
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }
}
