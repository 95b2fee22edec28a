using UnityEngine;

/// <summary>
/// State:
/// 0: solved
/// 1: unsolved
/// 2: block
/// 3: transparent
/// </summary>
public struct TokenShell
{
    /// <summary>
    /// Value type, so copies do not share changes.
    /// </summary>
    public int Index { get; set; }
	public TokenState State { get; set; }
	public bool Active { get; set; }
}
