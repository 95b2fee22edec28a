/*
 * Turns a single touch into began, ended and ended-outside calls on registered TouchComponent
 * objects. Components register through AddTouchableToDictionary. That call, or
 * GetInputInWorldSpace, lazily grabs the main camera and a 20-slot hit buffer, and Update ignores
 * input until one of them has run. On a began touch, a point raycast takes the first hit, looks it
 * up by instance id, calls OnTouchBegan and remembers it. On an ended touch, the remembered
 * touchable gets OnTouchEnded if the release lands on it again, otherwise OnTouchEndedOutside.
 * Apart from showDebug, the state is static and shared by every instance.
 */
using System.Collections.Generic;

using UnityEngine;

public class InputController : MonoBehaviour
{
    public static InputController instance;

    // Debugging
    public bool                     showDebug               = false;

    private static Camera           m_mainCamera            = null;
    private static TouchComponent   m_touchableCache       = null;
    private static int              m_touchableIDCache      = 0;
    /// <summary>
    /// Mirrors the dictionary keys; lookups check it before reading the dictionary.
    /// </summary>
    private static HashSet<int>     m_touchableHashes       = new HashSet<int> ();
    private static Dictionary<int, TouchComponent> m_touchableDictionary = new Dictionary<int, TouchComponent> ();

    private static int              m_hitResultLength       = 0;
    private static RaycastHit2D[]   m_hitResults            = null;
    private static int              m_hitAmount             = 0;

    /// <summary>
    /// The touchable that received OnTouchBegan and still awaits its ended call; every ended touch
    /// clears it.
    /// </summary>
    private static TouchComponent   m_lastTouchable         = null;

    private static bool m_initialized                       = false;

    private void Update()
    {
        if (m_initialized)
        {
            // Only exactly one finger is handled. With more fingers down, neither phase is
            // processed, so m_lastTouchable stays set until a later single-touch end.
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    System.Array.Clear(m_hitResults, 0, m_hitResultLength);
                    // The buffer is cleared before each cast so hits left over from an earlier
                    // cast cannot be read. A zero direction makes this a point test at the world
                    // position, and only the first of at most 20 hits is used.
                    m_hitAmount = Physics2D.RaycastNonAlloc(m_mainCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, m_hitResults);

                    if (m_hitAmount > 0)
                    {
                        // An id that was never registered yields null, and the touch is then
                        // ignored.
                        m_touchableCache = GetTouchableFromDictionary(m_hitResults[0].collider.gameObject.GetInstanceID());

                        if (m_touchableCache != null)
                        {
                            if (showDebug)
                                Debug.Log("Began touch on: " + m_touchableCache.GetName());

                            m_touchableCache.OnTouchBegan();
                            m_lastTouchable = m_touchableCache;
                        }
                    }
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    System.Array.Clear(m_hitResults, 0, m_hitResultLength);
                    m_hitAmount = Physics2D.RaycastNonAlloc(m_mainCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, m_hitResults);

                    if (m_hitAmount > 0)
                    {
                        m_touchableCache = GetTouchableFromDictionary(m_hitResults[0].collider.gameObject.GetInstanceID());
                        
                        // An ended touch on a registered touchable is dispatched here; a release
                        // anywhere else ends the touch outside below.
                        if (m_touchableCache != null && m_lastTouchable != null)
                        {
                            if(showDebug)
                                Debug.Log("Ended touch on: " + m_touchableCache.GetName());
                            
                            // Touchables are compared by instance id: a release on the same
                            // touchable ends normally, while a release on a different registered
                            // one sends OnTouchEndedOutside to the touchable where the touch
                            // began.
                            if (m_touchableCache.GetInstanceID() == m_lastTouchable.GetInstanceID())
                            {
                                m_touchableCache.OnTouchEnded();
                                m_lastTouchable = null;
                            }
                            else
                            {
                                if (showDebug)
                                    Debug.Log("Ended outside from: " + m_touchableCache.GetName());

                                m_lastTouchable.OnTouchEndedOutside();
                                m_lastTouchable = null;
                            }
                        }
                    }

                    if (m_lastTouchable != null)
                    {
                        m_lastTouchable.OnTouchEndedOutside();
                        m_lastTouchable = null;
                    }
                }
            }
        }
    }

    public static Vector3 GetInputInWorldSpace(Vector3 inputPosition)
    { 
        InitializeIfNecessary();

        if (m_mainCamera != null)
        {
            // Camera transform works off camera's near plane
            inputPosition.z = m_mainCamera.nearClipPlane;

            return m_mainCamera.ScreenToWorldPoint(inputPosition);
        }
        else
        {
            Debug.LogError("Main Camera is not set in InputController!");
            return Vector3.zero;
        }
    }

    public static void AddTouchableToDictionary(TouchComponent touchable)
    {
        InitializeIfNecessary();

        // A repeated registration of the same component is ignored, so the dictionary holds one
        // entry per instance id.
        m_touchableIDCache = touchable.GetInstanceID();
        if(!m_touchableHashes.Contains(m_touchableIDCache))
        {
            m_touchableHashes.Add(m_touchableIDCache);
            m_touchableDictionary.Add(m_touchableIDCache, touchable);
        }
    }

    private static void InitializeIfNecessary()
    {
        if(!m_initialized)
        {
            // Camera.main is read only once. If no main camera exists at that moment, the field
            // stays null for the rest of the run, because the flag below is already set.
            m_mainCamera     = Camera.main;
            // We expect a maximum of 20 hit results when hitting a pin
            m_hitResultLength = 20;
            m_hitResults = new RaycastHit2D[m_hitResultLength];
            m_initialized    = true;
        }
    }

    /// <summary>
    /// Returns null unless the id was registered through AddTouchableToDictionary.
    /// </summary>
    private TouchComponent GetTouchableFromDictionary(int instanceID)
    {
        if(m_touchableHashes.Contains(instanceID))
        {
            TouchComponent outTouchable = null;
            m_touchableDictionary.TryGetValue(instanceID, out outTouchable);
            return outTouchable;
        }
        else
        {
            return null;
        }
    }
}
