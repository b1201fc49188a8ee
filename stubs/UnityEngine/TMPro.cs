// Part of the stand-in of TextMeshPro (TMPro), not TextMeshPro itself.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        internal TMP_FontAsset() { }
    }

    public class TMP_TextInfo
    {
        public int lineCount;
    }

    /// <summary>Holds its text; heights are line count × font size × 1.2 (no layout).</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] internal string m_Text = "";
        [SerializeField] internal float m_FontSize = 36f;
        [SerializeField] internal TMP_FontAsset m_Font;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public float fontSize { get => m_FontSize; set => m_FontSize = value; }
        public TMP_FontAsset font { get => m_Font; set => m_Font = value; }

        public float preferredHeight => CountLines(m_Text) * m_FontSize * 1.2f;
        public float renderedHeight => preferredHeight;

        public TMP_TextInfo GetTextInfo(string text) => new TMP_TextInfo { lineCount = CountLines(text) };

        static readonly Regex s_Tags = new Regex("<[^<>]*>");

        internal static int CountLines(string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            // Only explicit line breaks are counted once tags are stripped; TextMeshPro also wraps
            // text to the rect's width, so a long paragraph counts as one line here.
            string plain = s_Tags.Replace(text.Replace("<br>", "\n"), "");
            return plain.Split('\n').Length;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] internal string m_Text = "";
        [SerializeField] internal SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
    }

    public class TMP_Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            [SerializeField] internal string m_Text;

            public string text { get => m_Text; set => m_Text = value; }
        }

        [SerializeField] internal int m_Value;
        [SerializeField] internal List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] internal DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set => m_Options = value ?? new List<OptionData>(); }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Kept within the options; setting a different value fires onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                int v = m_Options.Count == 0 ? 0 : Math.Max(0, Math.Min(value, m_Options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged?.Invoke(v);
            }
        }
    }
}
