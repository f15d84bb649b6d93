// Stand-in for TextMeshPro (TMPro): text with rich-text tags parsed, visible-character and page counts, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Only two modes exist; TextMeshPro also has Ellipsis, Masking, Truncate, ScrollRect and
    /// Linked, numbered so Page stays 5.
    /// </summary>
    public enum TextOverflowModes { Overflow = 0, Page = 5 }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int pageCount;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        // Page layout: at most this many characters a page, broken after the last space or line break that fits.
        internal const int CharsPerPage = 600;

        [SerializeField] string m_text = "";
        [SerializeField] TextOverflowModes m_overflowMode;
        [SerializeField] int m_pageToDisplay = 1;
        [SerializeField] int m_maxVisibleCharacters = 99999;
        [NonSerialized] readonly TMP_TextInfo info = new TMP_TextInfo();
        [NonSerialized] readonly List<int> pageStarts = new List<int>();
        [NonSerialized] string parsed = "";

        public string text { get => m_text; set => m_text = value; }
        public TextOverflowModes overflowMode { get => m_overflowMode; set => m_overflowMode = value; }
        public int pageToDisplay { get => m_pageToDisplay; set => m_pageToDisplay = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }
        /// <summary>
        /// The text is laid out again on every read, while in TextMeshPro textInfo stays stale
        /// until the text is rendered or ForceMeshUpdate runs.
        /// </summary>
        public TMP_TextInfo textInfo { get { Layout(); return info; } }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) => Layout();

        // Characters are those left after the rich-text tags are taken out.
        void Layout()
        {
            parsed = RichText.Strip(m_text);
            pageStarts.Clear();
            for (int start = 0; start < parsed.Length;)
            {
                pageStarts.Add(start);
                int end = start + CharsPerPage;
                if (m_overflowMode != TextOverflowModes.Page || end >= parsed.Length) break;
                int brk = parsed.LastIndexOfAny(new[] { ' ', '\n' }, end - 1, CharsPerPage);
                start = brk > start ? brk + 1 : end;
            }
            info.characterCount = parsed.Length;
            info.pageCount = pageStarts.Count;
        }

        // The page on display (in Page mode), cut at maxVisibleCharacters.
        internal override string Shown
        {
            get
            {
                Layout();
                int start = 0, end = parsed.Length;
                if (m_overflowMode == TextOverflowModes.Page && pageStarts.Count > 0)
                {
                    int page = Math.Clamp(m_pageToDisplay, 1, pageStarts.Count) - 1;
                    start = pageStarts[page];
                    if (page + 1 < pageStarts.Count) end = pageStarts[page + 1];
                }
                end = Math.Min(end, m_maxVisibleCharacters);
                return end > start ? parsed.Substring(start, end - start) : "";
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
