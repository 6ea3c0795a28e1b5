// Stand-in for Post Processing v2 (UnityEngine.Rendering.PostProcessing): plain state, nothing is drawn.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessLayer : MonoBehaviour { }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;
    }
}
