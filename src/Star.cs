/*
 * Drives a star's three particle systems. Explode shakes the camera once, then plays the explosion
 * and both shine systems. Shine plays only the shine systems. Disabling the object stops and
 * clears all three.
 */
using UnityEngine;

public class Star : MonoBehaviour
{
	public ParticleSystem starExplosion;

	public ParticleSystem shinyBig;

	public ParticleSystem shinySmall;

	private void OnDisable()
	{
		this.starExplosion.Stop();
		// Clearing as well as stopping removes particles already emitted, so the star starts empty
		// when enabled again.
		this.starExplosion.Clear();
		this.shinyBig.Stop();
		this.shinySmall.Stop();
		this.shinyBig.Clear();
		this.shinySmall.Clear();
	}

	public void Explode()
	{
		EZCameraShake.CameraShaker.Instance.ShakeOnce(3f, 15f, 0.1f, 1f);
		this.starExplosion.Play();
		this.Shine();
	}

	public void Shine()
	{
		this.shinyBig.Play();
		this.shinySmall.Play();
	}
}
