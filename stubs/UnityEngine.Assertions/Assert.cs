// Stand-in for UnityEngine.Assertions: the namespace the game imports; it calls no assertion.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
