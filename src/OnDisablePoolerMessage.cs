/*
 * Reports each enable and disable to ObjectPooler's active effect count.
 */
using UnityEngine;

public class OnDisablePoolerMessage : MonoBehaviour
{
  private void OnEnable()
  {
    ObjectPooler.instance.EnableEffect();
  }

  private void OnDisable()
  {
    ObjectPooler.instance.DisableEffect();
  }
}
