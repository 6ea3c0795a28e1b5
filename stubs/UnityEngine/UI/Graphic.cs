// Stand-in for Unity UI's Graphic, MaskableGraphic, Image and Text: plain state, nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultGraphic;
        static Graphic() { Engine.Resetting += () => defaultGraphic = null; }
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial => defaultGraphic ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        /// <summary>
        /// Throws when the transform is not a RectTransform; Unity's Graphic returns null there.
        /// </summary>
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get; set; } = Type.Simple;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
