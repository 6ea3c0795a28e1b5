/*
 * Plays the shell sound on particle collisions at most soundToPlay times per enable, and only
 * while sound is on.
 */
using UnityEngine;

public class ShellCollisionAudio : MonoBehaviour
{
	private AudioSource source;

	public int soundToPlay;

	private int played;

	private void Awake()
	{
		source = GetComponent<AudioSource>();
	}

	private void OnEnable()
	{
		played = 0;
	}

	private void OnParticleCollision(GameObject other)
	{
		if (played < soundToPlay)
		{
			if (AudioManager.instance.audioFiles.shellAudio != null && PlayerGlobalSettings.Instance.Sound)
			{
				source.PlayOneShot(AudioManager.instance.audioFiles.shellAudio);
			}
			// The count rises even when nothing played, so collisions while muted still use up the
			// cap.
			played++;
		}
	}
}
