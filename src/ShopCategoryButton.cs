/*
 * A category tab that adds a particle effect to TouchComponent. Select plays it; Deselect stops it
 * and clears the live particles so none linger.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(RectTransform))]
public class ShopCategoryButton : TouchComponent
{
    public ParticleSystem selectionFX;

    public void Select()
    {
        selectionFX.Play();
    }

    public void Deselect()
    {
        selectionFX.Stop();
        selectionFX.Clear();
    }
}
