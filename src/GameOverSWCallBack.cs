/*
 * Broadcasts gameOverSW when the attached particle system stops playing.
 */
using UnityEngine;

public class GameOverSWCallBack : MonoBehaviour {

	void OnParticleSystemStopped()
    {
        Messenger.Broadcast("gameOverSW");
    }
}
