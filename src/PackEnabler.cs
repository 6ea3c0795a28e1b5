using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows every banner at zero scale, then hides it again, in the Menu scene. Any OnEnable/OnDisable
/// logic on the banners runs once without being visible.
/// </summary>
public class PackEnabler : MonoBehaviour
{
  public Pack[] packs;
  // To avoid a trick on banner timer we'll active/deactive banner to save its information
  private void Awake()
  {
    if (SceneManager.GetActiveScene().name == "Menu") // Only in menu
    {
      foreach (Pack p in packs)
      {
        p.banner.transform.localScale = Vector3.zero;
        p.banner.SetActive(true);
      }

      foreach (Pack p in packs)
      {
        p.banner.SetActive(false);
        p.banner.transform.localScale = Vector3.one;
      }
    }
  }
}
