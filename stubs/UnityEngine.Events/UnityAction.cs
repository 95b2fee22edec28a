// Stand-in for UnityEngine.Events: the namespace the game imports; the UnityAction delegate.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
