/*
 * Scrolls the main texture of this object's renderer sideways at speed UV units per second, and
 * resets the offset when the object is disabled.
 */
using UnityEngine;

public class TextureOffset : MonoBehaviour
{
	Renderer rend;
	public float speed;
	Vector2 offset;	
	void Start ()
	{
	    rend = GetComponent<Renderer>();
	}
	void Update ()
	{
        // Reading Renderer.material gives this renderer its own material instance, so other
        // objects that share the material are not scrolled.
        offset = rend.material.GetTextureOffset("_MainTex");
        // Example: a speed of 0.1 moves the texture one full width every 10 seconds.
        offset.x += speed * Time.deltaTime;
	    rend.material.SetTextureOffset("_MainTex",offset);
	}

    private void OnDisable()
    {
        if (rend != null)
        {
            rend.material.SetTextureOffset("_MainTex",Vector2.zero);
        }
    }
}
