/*
 * Places the listed sprites side by side and scrolls them as one endless strip. Setting position
 * first lines the sprites up from zero. It then shifts each one by position modulo the total width
 * and wraps any sprite that leaves the strip to the other end. The offset field moves the whole
 * strip left by a fraction of its width. The class runs in edit mode, and Awake and OnValidate
 * reset position to 0 so inspector changes show at once.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SpriteCycle : MonoBehaviour
{
	[Range(0f, 1f)]
	public float offset;
	
	public List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
	
	private float totalWidth = 1f;
	private float mPosition;
	
	public float position
	{
		get { return mPosition; }
		set
		{
			// The position is divided by the x scale to turn world units into local units. With a
			// scale of 2, a position of 10 moves the strip 5 local units.
			float scale = transform.localScale.x;
			mPosition = value;
			if (scale > 0f)
				mPosition /= scale;

			// Repositioning the sprites
			Vector3 pos = Vector3.zero;

			totalWidth = 0f;

			for (int i = 0; i < spriteRenderers.Count; ++i)
			{
				SpriteRenderer render = spriteRenderers[i];

				if (render && render.sprite)
				{
					render.transform.localPosition = pos;
					pos.x += render.sprite.bounds.size.x;
					totalWidth += render.sprite.bounds.size.x;
				}
			}

			// Example: with a width of 30 and a position of 40 the shift is 10, so a sprite at 25
			// lands at 35 and wraps to 5. If there are no usable sprites, the width is 0 and the
			// result is NaN, but no sprite is moved.
			float v = mPosition % totalWidth;

			for (int i = 0; i < spriteRenderers.Count; ++i)
			{
				SpriteRenderer render = spriteRenderers[i];

				if(render && render.sprite) {
					Vector3 newPos = render.transform.localPosition + Vector3.right * v;

					// Negative shifts wrap too: a sprite that ends up fully left of zero moves
					// right by the total width.
					if (newPos.x <= -render.sprite.bounds.size.x)
						newPos.x += totalWidth;
					else if (newPos.x > totalWidth)
						newPos.x -= totalWidth;

					newPos.x -= offset*totalWidth;
					render.transform.localPosition = newPos;
				}
			}
		}
	}

	void Awake()
	{
		position = 0f;
	}

	void OnValidate()
	{
		position = 0f;
	}
}
