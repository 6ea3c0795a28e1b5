/*
 * Sends a connected client straight back into the last played level. When the connection drops, it
 * restores normal time settings and loads the menu, and a remote player leaving forces that
 * disconnect.
 */
using Photon.Pun;
using UnityEngine.SceneManagement;
using UnityEngine;
using Photon.Realtime;

public class MultiRestart : MonoBehaviourPunCallbacks
{
    [SerializeField] FaderToLevel fader;

    void Start()
    {
        if (PhotonNetwork.IsConnected)
        {
            ChangeMultiLevel();
        }
    }

    void ChangeMultiLevel()
    {
        fader.LoadWithoutFade(PlayerGlobalSettings.Instance.lastLevel, true);
    }
    public override void OnDisconnected(DisconnectCause cause)
    {
        Time.timeScale = 1;
        // 0.02 s is Unity's default fixed timestep, which undoes any slowdown.
        Time.fixedDeltaTime = 0.02f;
        SceneManager.LoadScene("Menu");
    }
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        PhotonNetwork.Disconnect();
    }
    public override void OnEnable()
    {
        PhotonNetwork.AddCallbackTarget(this);
    }
    public override void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }
}
