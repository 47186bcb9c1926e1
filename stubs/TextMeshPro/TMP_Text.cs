// Stand-in for TextMesh Pro's TMP_Text: keeps text, colour and settings; character positions come from a simple fixed-advance layout (TextMesh Pro is not available here).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Left = 513,
        Center = 514,
        Right = 516,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public bool isVisible;
        public float origin;
        public float xAdvance;
        public float baseLine;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_isRichText = true;

        [NonSerialized] private TMP_TextInfo _textInfo;
        [NonSerialized] private string _laidOut;
        [NonSerialized] private float _laidOutSize;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public int maxVisibleCharacters
        {
            get { return m_maxVisibleCharacters; }
            set { m_maxVisibleCharacters = value; }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set { m_textAlignment = value; }
        }

        public bool richText
        {
            get { return m_isRichText; }
            set { m_isRichText = value; }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                // TextMesh Pro refreshes textInfo only when it rebuilds the mesh; this stub lays
                // the text out again on read whenever text or font size changed.
                if (_textInfo == null || _laidOut != m_text || _laidOutSize != m_fontSize)
                {
                    ForceMeshUpdate();
                }
                return _textInfo;
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void ForceMeshUpdate()
        {
            string source = m_text ?? "";
            TMP_TextInfo info = new TMP_TextInfo();
            info.characterInfo = new TMP_CharacterInfo[Math.Max(8, source.Length)];
            // Fixed spacing replaces glyph metrics, alignment and wrapping: at size 36 each
            // character advances 18, so the third starts at 36, and lines sit 43.2 apart.
            float advance = m_fontSize * 0.5f;
            float lineHeight = m_fontSize * 1.2f;
            float x = 0f;
            int line = 0;
            int count = 0;
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                // Any '<...>' with content is dropped as a tag; TextMesh Pro shows unrecognized
                // tags as text.
                if (m_isRichText && c == '<')
                {
                    int close = source.IndexOf('>', i + 1);
                    if (close > i + 1)
                    {
                        i = close;
                        continue;
                    }
                }
                TMP_CharacterInfo ci = new TMP_CharacterInfo();
                ci.character = c;
                ci.index = i;
                ci.lineNumber = line;
                ci.origin = x;
                ci.baseLine = -line * lineHeight;
                ci.isVisible = !char.IsWhiteSpace(c) && count < m_maxVisibleCharacters;
                if (c == '\n')
                {
                    ci.xAdvance = x;
                    x = 0f;
                    line++;
                }
                else
                {
                    x += advance;
                    ci.xAdvance = x;
                }
                info.characterInfo[count] = ci;
                count++;
            }
            info.characterCount = count;
            info.lineCount = source.Length > 0 ? line + 1 : 0;
            _textInfo = info;
            _laidOut = m_text;
            _laidOutSize = m_fontSize;
        }
    }
}
