// Stand-in for TextMesh Pro's TMPro.TMP_Text, TextMeshProUGUI and TextMeshPro (package not available here): keep the
// text, colour and sorting order; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        string mText = "";

        public virtual string text
        {
            get { return mText; }
            set { mText = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
    }
}
