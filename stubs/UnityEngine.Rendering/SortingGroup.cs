// Stand-in for UnityEngine.Rendering: the namespace the game imports; an empty SortingGroup.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
    }
}
