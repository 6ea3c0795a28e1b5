/*
 * Keeps a named texture slot on the Image's material in step with the sprite passed to SetTexture.
 * On destroy it puts back the texture that was captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetGlowShaderTexture : MonoBehaviour
{
	private Texture prevTex;

	private Image im;

	private void Awake()
	{
		im = GetComponent<Image>();
		prevTex = im.material.GetTexture("Texture2D_6C807599");
	}

	public void SetTexture(Sprite tex)
	{
		im = GetComponent<Image>();
		im.sprite = tex;
		im.material.SetTexture("Texture2D_6C807599", tex.texture);
	}

	private void OnDestroy()
	{
		im.material.SetTexture("Texture2D_6C807599", prevTex);
	}
}
