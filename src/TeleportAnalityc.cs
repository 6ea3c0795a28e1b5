/*
 * When the DoodleJump component on the same object raises InTeleport, logs tutorial step 21 to
 * analytics, but only in the scene named "Tutorial_3.2".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TeleportAnalityc : MonoBehaviour
{
    void Start()
    {
        // Needs a DoodleJump component on the same object.
        GetComponent<DoodleJump>().InTeleport += Teleport;
    }

    void Teleport()
    {
        if (SceneManager.GetActiveScene().name == "Tutorial_3.2")
        {
            AnalyticsModuleManager.instance?.devToDev.LogTutorialStep(21);
        }
    }
}
