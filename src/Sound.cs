using UnityEngine.Audio;
using System;
using UnityEngine;

/// <summary>
/// One named clip with its settings; source is filled at runtime.
/// </summary>
[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;

    [Range(0, 1)]
    public float volume;

    [Range(.3f, 3f)]
    public float pitch;

    public bool loop;

    [HideInInspector]
    public AudioSource source;
}
