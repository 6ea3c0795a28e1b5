// Stand-in for UnityEngine.RectTransformUtility: screen points to a RectTransform's local space (an overlay canvas when cam is null).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
