// Stand-in for UnityEngine.UI's VerticalLayoutGroup: spacing and padding as plain values (no layout
// is done).
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : MonoBehaviour
    {
        public float spacing;
        public RectOffset padding = new RectOffset();
    }
}
