// Stand-in for UnityEngine.UI Graphic and Text, Canvas, CanvasGroup and LayoutUtility: values kept, nothing drawn.
using System;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
        internal RectTransform rectTransform => transform as RectTransform;

        // The text a player reads on this graphic (null: it shows none); its height when laid out.
        internal virtual string Shown => null;
        internal virtual float PreferredHeight => 0f;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public string text { get => m_Text; set => m_Text = value ?? ""; }

        internal override string Shown => RichText.Strip(m_Text);

        // Word-wrapped to the rect's width at half the font size a character, one font size a line.
        internal override float PreferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.sizeDelta.x : 100f;
                int perLine = Math.Max(1, (int)(width / (m_FontSize * 0.5f)));
                int lines = 0;
                foreach (string para in Shown.Split('\n'))
                {
                    int len = 0;
                    lines++;
                    foreach (string word in para.Split(' '))
                    {
                        int add = len == 0 ? word.Length : word.Length + 1;
                        if (len > 0 && len + add > perLine) { lines++; len = word.Length; }
                        else len += add;
                        while (len > perLine) { lines++; len -= perLine; }
                    }
                }
                return lines * m_FontSize;
            }
        }
    }

    public static class LayoutUtility
    {
        // The largest preferred height of the enabled layout elements (texts) on the rect's GameObject.
        public static float GetPreferredHeight(RectTransform rect)
        {
            float h = 0f;
            foreach (Graphic g in rect.GetComponents<Graphic>())
                if (g.enabled) h = Math.Max(h, g.PreferredHeight);
            return h;
        }
    }

    internal static class RichText
    {
        // The text without its rich-text tags (<b>, </color>, <#FF0000> ...).
        internal static string Strip(string s)
        {
            if (string.IsNullOrEmpty(s) || s.IndexOf('<') < 0) return s ?? "";
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                int close = s[i] == '<' ? s.IndexOf('>', i + 1) : -1;
                if (close > i + 1 && s.IndexOf('<', i + 1, close - i - 1) < 0) { i = close; continue; }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool blocksRaycasts { get; set; } = true;
    }
}
