/*
 * Serializable bundle of UI references, sprites, animator, particles and coin and soul prices for
 * one level pack's buttons, tagged with its LevelPackType.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct ButtonSetup
{
    public Image buttonImage;
    public Sprite selectButtonSprite;
    public Sprite openSprite;
    public Sprite closedSprite;
    public Button buyCoinsButton;
    public Button buySoulsButton;
    public Button selectButton;
    public Text selectedText;
    public Animator anim;
    public GameObject particles;
    public LevelPackType type;
    public int coinsPrice;
    public int soulsPrice;
}
