/*
 * Fires a single camera impulse from the attached Cinemachine source when the object starts.
 */
using Cinemachine;
using UnityEngine;

public class EndGameCamShake : MonoBehaviour
{
	private void Start()
	{
		GetComponent<CinemachineImpulseSource>().GenerateImpulse();
	}
}
