using UnityEngine;

namespace EasyMobile
{
    /// <summary>
    /// None is 0 and the default value.
    /// </summary>
    public enum ClipPlayerScaleMode
    {
        None,
        AutoHeight,     // Auto-resize to fit the maximum height.
        AutoWidth       // Auto-resize to fit the maximum width.
    }
}
