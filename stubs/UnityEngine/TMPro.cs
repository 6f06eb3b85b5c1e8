// Part of the engine stand-in (TMPro): the TextMesh Pro UI text, as a plain text.
using UnityEngine.UI;

namespace TMPro
{
    public partial class TextMeshProUGUI : MaskableGraphic
    {
        internal string _text = "";

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
    }
}
