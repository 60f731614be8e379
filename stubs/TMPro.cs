// Stand-in for TextMesh Pro (TMPro): text state only, no rendering.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
        public float fontSize = 36;
    }
}
