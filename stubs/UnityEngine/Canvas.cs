// Stand-in for UnityEngine.Canvas and CanvasGroup: sorting and alpha as plain values (nothing is
// drawn).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public bool overrideSorting;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
