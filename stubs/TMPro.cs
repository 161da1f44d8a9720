// Stand-in for TextMeshPro's UI text component: it holds the text and draws nothing. It is not
// TextMeshPro.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
    }
}
