/*
 * Keeps this RectTransform's width equal to targetRect's every frame, writing sizeDelta only when
 * the widths differ and leaving height alone.
 */
using UnityEngine;

public class ContentSetter : MonoBehaviour 
{
    public RectTransform targetRect;
    private RectTransform thisRect;

	void Start () 
	{
        thisRect = GetComponent<RectTransform>();
	}

    void Update()
    {
        if (thisRect.sizeDelta.x != targetRect.sizeDelta.x)
        {
            var size = thisRect.sizeDelta;
            size.x = targetRect.sizeDelta.x;
            thisRect.sizeDelta = size;
        }
    }
}
