// Stand-in for UnityEngine.ScriptableObject and Sprite: plain assets. A Sprite only records its name
// (the image file it came from, or the field a scene fill made it for).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }

    public sealed class Sprite : Object
    {
        internal Sprite(string name)
        {
            this.name = name;
        }
    }
}
