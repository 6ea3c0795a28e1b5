/*
 * Shows a popup made of a fading background and a scaling panel, and pauses the game while it is
 * open. The popup appears after a delay at start, or the first time a body-layer object enters the
 * trigger. Hide reverses both animations and resumes time. Two tutorial scenes also log a tutorial
 * step on start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BoxAnim : MonoBehaviour {
    public float delay;
    public SLayout bg, panel;
    public bool useTrigger;
    public GameObject toDisable;
    bool showed;

    void Start () {
        if (SceneManager.GetActiveScene().name == "Tutorial_3.1")
        {
            AnalyticsModuleManager.instance?.devToDev.LogTutorialStep(16);
        }
        if (SceneManager.GetActiveScene().name == "Tutorial_3.2")
        {
            AnalyticsModuleManager.instance?.devToDev.LogTutorialStep(20);
        }
        // The extra second is added to the delay; Invoke runs on scaled time, which is still
        // normal here because the pause begins inside Show.
        if (!useTrigger)
            Invoke("Show",1+delay);
	}

    private void OnTriggerEnter2D(Collider2D other)
    {
        // True only when the other object's layer bit is already in the body mask; for a mask of
        // 0b1000, layer 3 leaves it unchanged and passes, while layer 4 gives 0b11000 and fails.
        bool check = GlobalController.instance.gameSettings.layerMask.bodyLayerMask.value ==
            (GlobalController.instance.gameSettings.layerMask.bodyLayerMask | 1 << other.gameObject.layer);
        // showed makes the trigger fire at most once.
        if (!showed & check)
        {
            showed = true;
            if (toDisable != null)
                toDisable.SetActive(false);
            Show();
        }
    }

    void Show()
    {
        Time.timeScale = 0;
        bg.gameObject.SetActive(true);
        
        bg.color = new Color(1,1,1,0);
        bg.Animate(0.15f, () => bg.color = new Color(1, 1, 1, 1));
        panel.gameObject.SetActive(true);
        
        panel.scale = 0;
        panel.Animate(0.15f, () => panel.scale = 1);
        
    }
    public void Hide()
    {
        
        // Running animations are cancelled first so the closing animation starts from the current
        // state.
        if (bg.isAnimating)
        {
            bg.CancelAnimations();
        }
        bg.Animate(0.15f, () => bg.color = new Color(1, 1, 1, 0), ()=>bg.gameObject.SetActive(false));
        
        if (panel.isAnimating)
        {
            panel.CancelAnimations();
        }
        // Time is resumed only when the panel has finished closing.
        panel.Animate(0.15f, () => panel.scale = 0,()=> { panel.gameObject.SetActive(false); Time.timeScale = 1; });
        
        
    }
}
