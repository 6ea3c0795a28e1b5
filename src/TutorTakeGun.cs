/*
 * Logs tutorial analytics steps by scene name: step 6 at start in "Tutorial 2", and on the
 * GunController's GunTaken event step 3 in "Tutorial 1" or step 7 in "Tutorial 2"; the ?. skips
 * logging when no analytics manager instance exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorTakeGun : MonoBehaviour
{
    private void Start()
    {
        if (SceneManager.GetActiveScene().name == "Tutorial 2")
        {
            AnalyticsModuleManager.instance?.devToDev.LogTutorialStep(6);
        }

        GetComponent<GunController>().GunTaken += TakeGun;
    }

    void TakeGun()
    {
        if (SceneManager.GetActiveScene().name == "Tutorial 1")
        {
            AnalyticsModuleManager.instance?.devToDev.LogTutorialStep(3);
        }

        if (SceneManager.GetActiveScene().name == "Tutorial 2")
        {
            AnalyticsModuleManager.instance?.devToDev.LogTutorialStep(7);
        }

    }
}
