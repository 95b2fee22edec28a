/*
 * Base for touchable UI elements: Awake caches the box collider and RectTransform, Start waits for
 * layout, then sizes the collider to the rect and registers with InputController, and OnTouchEnded
 * runs an optional click action. Locked, set by Disable and cleared by Enable, blocks that action
 * but not the click sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (BoxCollider2D))]
[RequireComponent (typeof (RectTransform))]
public class TouchComponent : MonoBehaviour
{
	public RectTransform RectTransform { get; private set; }

	protected System.Action m_touchAction;
	BoxCollider2D m_boxCollider2D;

	protected bool Locked;

	public bool MuteDefaultClick { private get; set; }

	public virtual void Awake()
	{
		m_boxCollider2D = GetComponent<BoxCollider2D> ();
		RectTransform = GetComponent<RectTransform> ();
	}

	// resize touch area accordingly after UI is stable
	public virtual IEnumerator Start()
	{
		// Three frames pass so the RectTransform's rect has settled; sizing earlier could take a
		// size from before layout.
		for(int i = 0; i < 3; i++)
		{
			yield return null;
		}

		m_boxCollider2D.size = RectTransform.rect.size;

		InputController.AddTouchableToDictionary(this);
	}

	public void SetOnClick(System.Action action)
	{
		// A null argument is ignored, so any action set before stays.
		if(action != null)
		{
			m_touchAction = action;
		}
	}

	public virtual void OnTouchBegan()
	{		
	}

	public virtual void OnTouchEnded()
	{
		if(!MuteDefaultClick)
		{
			AudioManager.instance.Play("Button");
		}

		if(!Locked && m_touchAction != null)
		{
			m_touchAction();
		}
	}

	public virtual void OnTouchEndedOutside()
	{		
	}

	/// <summary>
	/// Returns the GameObject's ID, not this component's own, hiding Object.GetInstanceID.
	/// </summary>
	public int GetInstanceID()
	{
		return gameObject.GetInstanceID();
	}

	public string GetName()
	{
		return gameObject.name;
	}

	public virtual void Enable()
	{
		Locked = false;
	}
		
	/// <summary>
	/// The base ignores showState and only sets Locked.
	/// </summary>
	public virtual void Disable(bool showState = true)
	{
		Locked = true;
	}

	public bool IsLocked()
	{
		return Locked;
	}
}
