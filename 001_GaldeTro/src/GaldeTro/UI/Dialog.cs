/*
 * Finds a dialog's border, body and text children by fixed paths in Awake and sets the text
 * through SetText.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GaldeTro.UI
{
    public class Dialog : MonoBehaviour
    {
        //{ fields
        private Vector2 borderInit = new Vector2(900f, 400f);
        private Vector2 contentPosInit = new Vector2(0f, 10f);
        private Vector2 contentInit = new Vector2(810f, 340f);

        public Image Border;
        public Image Content;

        private TextMeshProUGUI Text;
        //} end

        //{ lifecycles
        private void Awake()
        {
            // Transform.Find returns null for a missing child, so each GetComponent here then
            // throws.
            Border = transform.Find("border").GetComponent<Image>();
            Content = transform.Find("center").GetComponent<Image>();
            Text = transform.Find("center/text").GetComponent<TextMeshProUGUI>();
        }
        //} end

        //{ methods
        public void SetText(string text)
        {
            // Needs Awake to have run first, since Text is assigned only there.
            Text.text = text;
        }
        //} end
    }
}
