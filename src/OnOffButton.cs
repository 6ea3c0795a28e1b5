/*
 * Shows an on sprite while a body is in the trigger and raises ButtonPressed on every enter and
 * stay. Turns off 0.1 seconds after exit unless a body enters first.
 */
using System;
using System.Collections;
using UnityEngine;



public class OnOffButton : MonoBehaviour
{
  public Sprite onSprite;
  public Sprite offSprite;
  internal bool isOn;
  private SpriteRenderer rend;

  public event Action ButtonPressed = delegate { };
  void Start()
  {
    rend = GetComponent<SpriteRenderer>();
  }

  private void OnTriggerEnter2D(Collider2D other)
  {
    LayerMask l = GlobalController.instance.gameSettings.layerMask.bodyLayerMask;
    // Compares the mask before and after OR-ing in the layer bit, so only a layer already in the
    // mask passes. Mask 4 with layer 2 passes; layer 3 gives 12 and fails.
    if (l == (l |= (1 << other.gameObject.layer)))
    {
      ButtonPressed();
      StopAllCoroutines();
      isOn = true;
      if (rend.sprite != onSprite)
        rend.sprite = onSprite;
    }
  }

  private void OnTriggerStay2D(Collider2D other)
  {
    OnTriggerEnter2D(other);
  }

  private void OnTriggerExit2D(Collider2D other)
  {
    LayerMask l = GlobalController.instance.gameSettings.layerMask.bodyLayerMask;
    if (l == (l |= (1 << other.gameObject.layer)))
    {
      StopAllCoroutines();
      StartCoroutine(SetOff());
    }
  }

  IEnumerator SetOff()
  {
    yield return new WaitForSeconds(0.1f);
    if (rend.sprite != offSprite)
    {
      rend.sprite = offSprite;
    }
    isOn = false;
      
  }
}
