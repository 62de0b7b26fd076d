// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Text, Image and RawImage (values kept, nothing drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Unlike Unity, which divides the sprite's size by the image's pixels per unit, this uses
        /// the sprite rect's width and height as they are.
        /// </summary>
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite != null ? overrideSprite : sprite;
            if (s != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

        public override void SetNativeSize()
        {
            if (texture != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
            }
        }
    }
}
