/*
 * Public hooks that broadcast "slideMiddle" or "slideStart" through Messenger, or deactivate this
 * panel's GameObject.
 */
using UnityEngine;

public class SlidePanelMiddle : MonoBehaviour {

	public void Middle() {

		Messenger.Broadcast ("slideMiddle");
			}

	public void End() {

		this.gameObject.SetActive (false);

	}

	public void EndMessage() {



	}

	public void ResetTimeScale() {

		Messenger.Broadcast ("slideStart");
	}
	




}
