/*
 * Captures up to three screen textures: a game-over shot and two effect-stage shots. Each kind is
 * taken only while its field is empty, and the result canvases are hidden during capture.
 * GetGameplayScreen prefers the on30 shot, then on25, then the game-over shot. Disabling the
 * component stops any pending capture and destroys all textures.
 */
using System.Collections;
using UnityEngine;

public class Screenshot : MonoBehaviour
{
	private enum ScreenType
	{
		gameover,
		on25,
		on30
	}

	private Texture2D screenshot;

	private Texture2D on25Effects;

	private Texture2D on30Effects;

	public Texture2D GetScreenshot()
	{
		return screenshot;
	}

	public Texture2D GetGameplayScreen()
	{
		if (on30Effects != null)
		{
			return on30Effects;
		}
		if (on25Effects != null)
		{
			return on25Effects;
		}
		return screenshot;
	}

	public void TakeScreenshot()
	{
		if (screenshot == null)
		{
			StartCoroutine(_Screenshot(ScreenType.gameover));
		}
	}

	public void Take25Effects()
	{
		if (on25Effects == null)
		{
			StartCoroutine(_Screenshot(ScreenType.on25));
		}
	}

	public void Take30Effects()
	{
		if (on30Effects == null)
		{
			StartCoroutine(_Screenshot(ScreenType.on30));
		}
	}

	private IEnumerator _Screenshot(ScreenType type)
	{
		// The short delay runs before the canvases are hidden, so anything that changes in that
		// time is included in the shot.
		yield return new WaitForSeconds(0.15f);
		ResultsHandler hud = Object.FindObjectOfType<ResultsHandler>();
		if (hud != null)
		{
			hud.SetCanvases(false);
		}
		// Waiting for the end of the frame means the capture shows the frame rendered with the
		// canvases already hidden.
		yield return new WaitForEndOfFrame();
		switch (type)
		{
		case ScreenType.gameover:
			screenshot = ScreenCapture.CaptureScreenshotAsTexture();
			break;
		case ScreenType.on25:
			on25Effects = ScreenCapture.CaptureScreenshotAsTexture();
			break;
		default:
			on30Effects = ScreenCapture.CaptureScreenshotAsTexture();
			break;
		}
		if (hud != null)
		{
			hud.SetCanvases(true);
		}
	}

	/// <summary>
	/// Unity's equality makes destroyed textures compare as null, so the Take methods can capture
	/// again afterwards.
	/// </summary>
	public void DestroyScreenshot()
	{
		if (screenshot != null)
		{
			Object.Destroy(screenshot);
		}
		if (on25Effects != null)
		{
			Object.Destroy(on25Effects);
		}
		if (on30Effects != null)
		{
			Object.Destroy(on30Effects);
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		DestroyScreenshot();
	}
}
