using Photon.Pun;

namespace Custom
{
    /// <summary>
    /// Base of the screens that present a match view (ResultsHandler): a Photon callback behaviour,
    /// so a view gets its photonView and overrides OnEnable/OnDisable to register its listeners.
    /// </summary>
    public abstract class BaseViewPresenter : MonoBehaviourPunCallbacks
    {
    }
}
