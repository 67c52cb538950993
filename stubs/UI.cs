// Stand-in for Unity's UI and TextMeshPro (not those packages): a text's colour and string,
// and an input field's string. Nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }
}
