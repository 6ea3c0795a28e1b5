/*
 * Pops an emote icon in from zero scale over animTime, holds it for emoteLiveTime seconds, shrinks
 * it back over animTime and then deactivates itself. Enabling starts this sequence, disabling
 * stops it and resets the scale, and each frame the icon follows player plus offset.
 */
using System.Collections;
using UnityEngine;

public class EmoteIcon : MonoBehaviour
{
	internal Transform player;

	internal Vector2 offset;

	public float animTime;

	public float emoteLiveTime;

	private void OnEnable()
	{
		StartCoroutine(Scale());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		base.transform.localScale = Vector3.zero;
	}

	private IEnumerator Scale()
	{
		float percent = 0f;
		while (percent < 1f)
		{
			percent += Time.deltaTime / animTime;
			base.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, percent);
			yield return null;
		}
		yield return new WaitForSeconds(emoteLiveTime);
		percent = 0f;
		while (percent < 1f)
		{
			percent += Time.deltaTime / animTime;
			base.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, percent);
			yield return null;
		}
		// Deactivating runs OnDisable, which leaves the scale at zero for the next showing.
		base.gameObject.SetActive(false);
		base.enabled = false;
	}

	private void Update()
	{
		if (player != null)
		{
			base.transform.position = (Vector2)player.position + offset;
		}
	}
}
