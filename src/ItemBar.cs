/*
 * Bar of three item buttons (freeze, teleport, lightning) and their count labels. Show stores the
 * counts, writes the labels and disables any button with no items. On its first call it also wires
 * each button's click to the puzzle view, which is read at click time. The other methods
 * highlight, select, enable or disable buttons through a dictionary keyed by each button's
 * itemType; that dictionary exists only after the first Show. The counts stored by Show decide
 * which buttons EnableAllAvailable may turn back on.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ItemBar : MonoBehaviour
{
    public ItemButton freezeButton;
    public ItemButton teleportButton;
    public ItemButton lightningButton;

    public TextMeshProUGUI freezeItemCount;
    public TextMeshProUGUI teleportItemCount;
    public TextMeshProUGUI lightningItemCount;

    private Puzzle m_puzzleView;

    private Dictionary<ItemType, ItemButton> m_itemButtonDictionary;

    /// <summary>
    /// Shared scratch slot filled by TryGetValue in the lookups below; it holds whichever button
    /// was looked up last.
    /// </summary>
    private ItemButton m_itemButtonCache = null;
    /// <summary>
    /// Button whose selection effect is currently showing, so Deselect can stop it; null when none
    /// is.
    /// </summary>
    private ItemButton m_previouslySelectedItemButton = null;
    private bool m_initialized = false;

    private int m_itemButtonCount;

    private int m_freezeItems;
    private int m_teleportItems;
    private int m_lightningItems;

    private bool m_highlighting = false;

    private void InitializeIfNecessary()
    {
        if (!m_initialized)
        {
            // The dictionary is new here, so each ContainsKey check is false on this pass. The
            // keys added are the buttons' own itemType values, so the three buttons need distinct
            // types or Add throws.
            m_itemButtonDictionary = new Dictionary<ItemType, ItemButton>();
            if (m_itemButtonDictionary.ContainsKey(ItemType.FREEZE) == false)
            {
                // The lambda reads m_puzzleView when clicked, so SetPuzzleView may come before or
                // after Show but must come before the first click.
                freezeButton.SetOnClick(() =>
                {
                    m_puzzleView.OnItemButtonClicked(freezeButton.itemType);
                });
                freezeButton.MuteDefaultClick = true;
                m_itemButtonDictionary.Add(freezeButton.itemType, freezeButton);
            }

            if (m_itemButtonDictionary.ContainsKey(ItemType.TELEPORT) == false)
            {
                teleportButton.SetOnClick(() =>
                {
                    m_puzzleView.OnItemButtonClicked(teleportButton.itemType);
                });
                teleportButton.MuteDefaultClick = true;
                m_itemButtonDictionary.Add(teleportButton.itemType, teleportButton);
            }

            if (m_itemButtonDictionary.ContainsKey(ItemType.LIGHTNING) == false)
            {
                lightningButton.SetOnClick(() =>
                {
                    m_puzzleView.OnItemButtonClicked(lightningButton.itemType);
                });
                lightningButton.MuteDefaultClick = true;
                m_itemButtonDictionary.Add(lightningButton.itemType, lightningButton);
            }
            m_initialized = true;
        }
    }
    public void SetPuzzleView(Puzzle view)
    {
        m_puzzleView = view;
    }

    public void ShowItemCount(bool show)
    {
        freezeItemCount.gameObject.SetActive(show);
        teleportItemCount.gameObject.SetActive(show);
        lightningItemCount.gameObject.SetActive(show);
    }

    public void Show(int freezeItems, int teleportItems, int lightningItems)
    {
        this.gameObject.SetActive(true);

        m_freezeItems = freezeItems;
        m_teleportItems = teleportItems;
        m_lightningItems = lightningItems;

        // Labels are shown again here even if ShowItemCount(false) hid them earlier.
        ShowItemCount(true);

        InitializeIfNecessary();
        // Counts are padded to two digits: 7 gives "x07" and 12 gives "x12". A count of 0 or below
        // gives "x00" and disables the button with its disabled look. A positive count does not
        // re-enable a button; EnableAllAvailable or EnableItem does that.
        if (freezeItems < 10)
        {

            if (freezeItems > 0)
                freezeItemCount.text = "x0" + freezeItems.ToString();
            else
            {
                freezeItemCount.text = "x00";
                freezeButton.Disable(true);
            }
        }
        else
            freezeItemCount.text = "x" + freezeItems.ToString();

        if (teleportItems < 10)
        {

            if (teleportItems > 0)
                teleportItemCount.text = "x0" + teleportItems.ToString();
            else
            {
                teleportItemCount.text = "x00";
                teleportButton.Disable(true);
            }
        }
        else
            teleportItemCount.text = "x" + teleportItems.ToString();

        if (lightningItems < 10)
        {

            if (lightningItems > 0)
                lightningItemCount.text = "x0" + lightningItems.ToString();
            else
            {
                lightningItemCount.text = "x00";
                lightningButton.Disable(true);
            }

        }
        else
            lightningItemCount.text = "x" + lightningItems.ToString();
    }


    public void SetItemHighlight(ItemType item, bool highlight, bool showPointer)
    {
        // Any NullReferenceException inside, including one thrown from Highlight itself, is logged
        // as warnings rather than thrown.
        try
        {
            // A missing key, or no dictionary before Show, leaves the cache null, and the warning
            // below is logged.
            m_itemButtonDictionary.TryGetValue(item, out m_itemButtonCache);
            m_itemButtonCache.Highlight(highlight, showPointer);
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogWarning(e);
            Debug.LogWarning("Item button of type " + item + " could not be found (Did you forget to add the ItemButton to the ItemBar?)");
        }
    }

    public void DehighlightAll()
    {
        // All three lookups share one try block, so a missing button leaves every button after it
        // highlighted; freeze is cleared first, then teleport, then lightning.
        try
        {
            m_itemButtonDictionary.TryGetValue(ItemType.FREEZE, out m_itemButtonCache);
            m_itemButtonCache.Highlight(false, false);
            m_itemButtonDictionary.TryGetValue(ItemType.TELEPORT, out m_itemButtonCache);
            m_itemButtonCache.Highlight(false, false);
            m_itemButtonDictionary.TryGetValue(ItemType.LIGHTNING, out m_itemButtonCache);
            m_itemButtonCache.Highlight(false, false);
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogWarning(e);
        }
    }

    public void Select(ItemType item)
    {
        try
        {
            // The old selection is cleared before the lookup result is used. Selecting an unknown
            // item therefore still clears the old selection, then logs the warning, leaving
            // nothing selected.
            m_itemButtonDictionary.TryGetValue(item, out m_itemButtonCache);
            Deselect();
            m_itemButtonCache.Select();
            m_previouslySelectedItemButton = m_itemButtonCache;
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogWarning(e);
            Debug.LogWarning("Item button of type " + item + " could not be found (Did you forget to add the ItemButton to the ItemBar?)");
        }
    }

    public void Deselect()
    {
        if (m_previouslySelectedItemButton != null)
        {
            m_previouslySelectedItemButton.Deselect();
            m_previouslySelectedItemButton = null;
        }
    }

    /// <summary>
    /// With showDisabledState false the buttons are disabled but keep their normal colors.
    /// </summary>
    public void DisableAll(bool showDisabledState = true)
    {
        freezeButton.Disable(showDisabledState);
        teleportButton.Disable(showDisabledState);
        lightningButton.Disable(showDisabledState);
    }

    /// <summary>
    /// Relies on the counts from the last Show; before any Show they are all 0, so no button is
    /// enabled.
    /// </summary>
    public void EnableAllAvailable()
    {
        if (m_freezeItems > 0)
            freezeButton.Enable();
        if (m_teleportItems > 0)
            teleportButton.Enable();
        if (m_lightningItems > 0)
            lightningButton.Enable();
    }

    /// <summary>
    /// Enables the button whatever its stored count is; an ItemType outside the three cases does
    /// nothing.
    /// </summary>
    public void EnableItem(ItemType item)
    {
        switch (item)
        {
            case ItemType.FREEZE:
                freezeButton.Enable();
                break;
            case ItemType.TELEPORT:
                teleportButton.Enable();
                break;
            case ItemType.LIGHTNING:
                lightningButton.Enable();
                break;
        }
    }

    /// <summary>
    /// Uses the default of ItemButton.Disable, so the disabled colors are applied.
    /// </summary>
    public void DisableItem(ItemType item)
    {
        switch (item)
        {
            case ItemType.FREEZE:
                freezeButton.Disable();
                break;
            case ItemType.TELEPORT:
                teleportButton.Disable();
                break;
            case ItemType.LIGHTNING:
                lightningButton.Disable();
                break;
        }
    }
}
