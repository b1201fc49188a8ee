/*
 * A text info window whose Height follows its text plus 30 units of padding, with its background
 * resized to match.
 */
using TMPro;
using UnityEngine;

public class ExtraStatusWindow : ExtraWdBase
{
    public string Text;
    public TextMeshProUGUI m_Text;
    public RectTransform m_Back;
    public override void UpdateWindow()
    {
        base.UpdateWindow();
        m_Text.text = Text;
        Height = m_Text.preferredHeight + 30;
        m_Back.sizeDelta = new Vector2(m_Back.sizeDelta.x, Height);
    }
}
