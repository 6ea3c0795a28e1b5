/*
 * Shows a terms-of-use consent panel and records the player's consent. Awake sets the consent
 * flag, saves it and initializes the enabler. Start hides the panel, fills its texts in the device
 * language and shows it only if the flag reads false at that point. Accept animates the panel
 * closed and then runs the same three steps as Awake. Decline quits the application, and Read
 * opens the policy page.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Cinemachine;

public class GDPR : MonoBehaviour
{
    /// <summary>
    /// Duration passed to the panel's closing animation in Accept.
    /// </summary>
    public float animTime = 0.15f;

    public SceneSelector selector;
    public SelectorEnabler enabler;

    /// <summary>
    /// Hidden at scale 0 and shown at scale 1; ShowPanel and Accept switch between the two.
    /// </summary>
    public SLayout panel;
    public Text title;
    public Text mainText;
    public Text acceptButton;
    public Text readButton;

    private void Awake()
    {
        // These three steps match Accept's completion callback: set the flag, write it to disk,
        // then initialize the enabler.
        PlayerGlobalSettings.Instance.Gdpr = true;
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
        enabler.Initialize();
    }

    void Start()
    {
        // The panel starts collapsed, so it stays invisible unless ShowPanel runs below.
        panel.scale = 0f;
        SetText();
        if (!PlayerGlobalSettings.Instance.Gdpr)
        {
            ShowPanel();
        }
    }

    void SetText()
    {
        // Picks the panel texts from the device language; any language without a case, including
        // ChineseTraditional, falls to the default branch, which uses the English texts.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian:
                title.text = "Условия использования";
                mainText.text = "Я прочитал(-а) и принимаю политику приватности и условия использования приложений компании Talrinix.";
                acceptButton.text = "ПРИНЯТЬ";
                readButton.text = "ПРОЧИТАТЬ";
                break;

            case SystemLanguage.English:
                title.text = "Terms of Use";
                mainText.text = "I have read and I accept the Privacy Policy and Terms of Use for applications produced by Talrinix.";
                acceptButton.text = "ACCEPT";
                readButton.text = "READ";
                break;

            case SystemLanguage.German:
                title.text = "Nutzungsbedingungen";
                mainText.text = "Ich habe die Datenschutzrichtlinie und Nutzungsbedingungen für von Talrinix erstellte Anwendungen gelesen und akzeptiere diese.";
                acceptButton.text = "ANNEHMEN";
                readButton.text = "LESEN";
                break;

            case SystemLanguage.French:
                title.text = "Conditions d'utilisation";
                mainText.text = "J'ai lu et accepté la politique de confidentialité et les conditions d'utilisation pour les applications produites par Talrinix.";
                acceptButton.text = "ACCEPTER";
                readButton.text = "LIRE";
                break;

            case SystemLanguage.Spanish:
                title.text = "Condiciones de uso";
                mainText.text = "He leído y acepto la Política de privacidad y las Condiciones de uso de las aplicaciones creadas por Talrinix.";
                acceptButton.text = "ACEPTAR";
                readButton.text = "LEER";
                break;

            case SystemLanguage.Portuguese:
                title.text = "Termos de uso";
                mainText.text = "Li e aceitei a Política de Privacidade e os Termos de Uso dos aplicativos produzidos pela Talrinix.";
                acceptButton.text = "ACEITAR";
                readButton.text = "LER";
                break;

            // Both Chinese enum values share these texts through case fall-through.
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                title.text = "使用条款";
                mainText.text = "我已经阅读并接受了由Talrinix制作的应用提出的隐私政策和使用条款。";
                acceptButton.text = "接受";
                readButton.text = "阅读";
                break;

            default:
                title.text = "Terms of Use";
                mainText.text = "I have read and I accept the Privacy Policy and Terms of Use for applications produced by Talrinix.";
                acceptButton.text = "ACCEPT";
                readButton.text = "READ";
                break;
        }
    }

    /// <summary>
    /// Shows the panel instantly, without the animation that Accept uses to hide it.
    /// </summary>
    internal void ShowPanel()
    {
        panel.scale = 1f;
    }

    public void Accept()
    {
        // Cancelling first makes the new animation start from the panel's current scale instead of
        // competing with one already running.
        if (panel.isAnimating)
        {
            panel.CancelAnimations();
        }
        panel.Animate(animTime, () =>
        {
            panel.scale = 0f;
        }, () =>
        {
            // Runs in the completion callback, so consent is saved and the enabler initialized
            // only after the panel has finished collapsing.
            PlayerGlobalSettings.Instance.Gdpr = true;
            PlayerGlobalSettings.Instance.SaveToDefaultPath();
            enabler.Initialize();
        });
    }

    public void Decline()
    {
        // Application.Quit has no effect when running inside the Unity Editor.
        Application.Quit();
    }

    /// <summary>
    /// Hands the policy page address to the platform, which usually opens it in the system browser.
    /// </summary>
    public void Read()
    {
        Application.OpenURL("https://www.talrinix.example/privacy/");
    }
}
