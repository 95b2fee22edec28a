/*
 * Toggle button built on TouchComponent that swaps its image between active and deactivated
 * sprites and runs the matching action on each unlocked tap; SetState changes the look without
 * running either action.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchButton : TouchComponent
{
	public Image image;
	public Sprite activeImage;
	public Sprite deactivatedImage;

	public System.Action DeactivatingAction { private get; set; }
	public System.Action ActivatingAction { private get; set; }

	bool m_active = true;

	public override void OnTouchEnded ()
	{
		// The base call plays the click sound and runs any click action set through SetOnClick if
		// unlocked, before the toggle below.
		base.OnTouchEnded ();

		if(!Locked)
		{
			m_active = !m_active;

			if(m_active)
			{
				image.sprite = activeImage;

				ActivatingAction();
			}
			else
			{
				image.sprite = deactivatedImage;

				DeactivatingAction();
			}
		}
	}

	public void SetState(bool active)
	{
		m_active = active;

		if(m_active)
		{
			image.sprite = activeImage;
		}
		else
		{
			image.sprite = deactivatedImage;
		}
	}
}
