/*
 * Keeps a UI image horizontally aligned with another RectTransform and tints it white while the
 * animator's current clip on layer 0 is "FingerSwype", returning it to its starting color
 * otherwise; nothing changes while either object is inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandleAnimFollow : MonoBehaviour
{
    [SerializeField] RectTransform toFollow;
    [SerializeField] Animator anim;
    [SerializeField] Image thisImage;
    Color startColor;
    private void Start()
    {
        startColor = thisImage.color;
    }
    private void Update()
    {
        if (toFollow.gameObject.activeInHierarchy&&anim.gameObject.activeInHierarchy)
        {
            // Only x follows, so y and z stay where the image was placed.
            transform.position = new Vector3(toFollow.position.x, transform.position.y, transform.position.z);
            if (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name == "FingerSwype")
            {
                thisImage.color = Color.white;
            }
            else
            {
                thisImage.color = startColor;
            }
        }
    }
}
