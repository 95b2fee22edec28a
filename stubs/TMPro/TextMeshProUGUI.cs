// Stand-in for TextMesh Pro's TextMeshProUGUI: a UI text component whose text and colours are
// plain values; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = string.Empty;

        public Color color = Color.white;

        // TextMesh Pro holds these as Color32; plain Colors keep the game's Color fields working.
        public Color faceColor = Color.white;

        public Color outlineColor = Color.black;
    }
}
