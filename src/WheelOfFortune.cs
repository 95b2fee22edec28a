/*
 * Scrolls a horizontal strip of six reward slots. Every physics step all slots move left, and the
 * slot passing the left limit moves to the right end with a new reward drawn from the pool given
 * to Spin. A spin speeds up through an iTween value tween and brakes by itself when that tween
 * ends. Below a speed threshold, the slot nearest x = 0 wins. After a delay the result goes to
 * WheelOfFortuneController. SetWheelOfFortuneController must run before the first Show, because
 * initialization binds the spin buttons to its methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class WheelOfFortune : TouchComponent, IFocusable, IPlayerDataFundsListener
{
    public GameObject WheelOfFortuneWindow = null;
    public List<ParticleSystem> SuperFortunaFX = new List<ParticleSystem>();
    public ParticleSystem FortunaSpentFX = null;
    public RectTransform slotsRectTransform = null;
    public ImageButton spinButton = null;
    public ImageButton superSpinButton = null;
    public TouchComponent FortunaBox = null;
    public TouchComponent SuperForuntaBox = null;
    public TextMeshProUGUI voucherCount = null;
    public TextMeshProUGUI superVoucherCount = null;
    public GameObject slotPrefab = null;

    private RectTransform m_rectTransform = null;

    /// <summary>
    /// The list keeps its order; which slot is leftmost rotates through it by index, and only
    /// CreateSlots adds to it.
    /// </summary>
    private List<SpinnerSlot> m_spinnerSlots = new List<SpinnerSlot>();
    /// <summary>
    /// This is the same list object the model owns, so GetNextRandomReward shuffles the model's
    /// pool in place.
    /// </summary>
    private List<RewardType> m_rewardPool = null;
    private SpinnerSlot m_spinnerSlotCache = null;
    private GameObject m_gameObjectCache = null;
    private int m_spinnerSlotsCount = 0;
    private float m_spinnerSlotWidth = 0f;
    private float m_spinnerSlotHeight = 0f;
    /// <summary>
    /// The slot furthest left. The slot just before it in list order, wrapping around, is the
    /// rightmost.
    /// </summary>
    private SpinnerSlot m_leftMostSpinnerSlot = null;
    /// <summary>
    /// The left x limit; a slot whose x falls to this value or below is moved to the right end.
    /// </summary>
    private Vector2 m_deathPosition = Vector2.zero;
    private Vector2 m_positionCache = Vector2.zero;
    private float m_predeterminedDistance = 0f;
    private float m_currentSpeed = 0f;
    /// <summary>
    /// m_spinning covers both acceleration and braking; m_braking is set only between Brake and the
    /// stop check in FixedUpdate.
    /// </summary>
    private bool m_spinning = false;
    private bool m_braking = false;
    private RewardType m_RewardTypeCache = RewardType.COINS_100;
    private SpinnerSlot m_winningSlot = null;
    private WheelOfFortuneController m_wheelOfFortuneController = null;

    private bool m_initialized = false;
    private WheelMode m_wheelMode = WheelMode.NORMAL;
    /// <summary>
    /// Holds Time.time from when the winner was picked; together with m_waitingForRewardTimer it
    /// delays OnSpinCompleted.
    /// </summary>
    private float m_rewardTimer = 0f;
    private bool m_waitingForRewardTimer = false;
    /// <summary>
    /// Gates Close. EnableAllControls and Reset set it; DisableAllControls and Spin clear it.
    /// </summary>
    private bool m_closable = false;
    private Image m_blackFill = null;

    /// <summary>
    /// Per-type tallies of rewards drawn by GetNextRandomReward; Reset zeroes only m_items.
    /// </summary>
    private int m_coins100 = 0;
    private int m_coins200 = 0;
    private int m_coins500 = 0;
    private int m_teleports = 0;
    private int m_freezes = 0;
    private int m_lightnings = 0;
    private int m_items = 0;

    private RectTransform m_wheelOfFortuneRectTransform = null;

    private void FixedUpdate()
    {
        if (m_spinning == true)
        {
            // iTween.Count covers every tween on this object. Braking therefore begins once the
            // acceleration tween has finished, along with any black-fill fade still running. At
            // that moment the active button's label switches to STOP.
            if ((m_braking == false) && (iTween.Count(gameObject) == 0))
            {
                if (m_wheelMode == WheelMode.NORMAL)
                {
                    spinButton.buttonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.STOP);
                }
                else if (m_wheelMode == WheelMode.SUPER)
                {
                    superSpinButton.buttonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.STOP);
                }
                Brake();
            }

            // Moves every slot left by speed × fixed step. For example, speed 500 with a 0.02 s
            // step shifts each slot 10 units.
            for (int i = 0; i < m_spinnerSlotsCount; i++)
            {
                m_spinnerSlotCache = m_spinnerSlots[i];
                m_positionCache = m_spinnerSlotCache.GetPosition();
                m_positionCache.x -= (m_currentSpeed * Time.fixedDeltaTime);
                m_spinnerSlotCache.SetPosition(m_positionCache);
            }

            // At most one slot is recycled per step, with one tick sound each. It is placed one
            // slot width right of the current rightmost slot, keeping the strip gap-free. The next
            // index, wrapping 5 to 0, then becomes the leftmost.
            if (m_leftMostSpinnerSlot.GetPosition().x <= m_deathPosition.x)
            {
                AudioManager.instance.Play("WheelTick");

                int currentIndex = m_spinnerSlots.IndexOf(m_leftMostSpinnerSlot);
                int nextIndex = currentIndex + 1;

                if (nextIndex == m_spinnerSlotsCount)
                {
                    nextIndex = 0;
                }

                m_leftMostSpinnerSlot.SetPosition(new Vector2(GetLastSpinnerSlot().GetPosition().x + m_spinnerSlotWidth, 0f));
                // Only these recycled faces follow the weighted pool; the faces set in Show do
                // not.
                m_leftMostSpinnerSlot.SetRewardType(GetNextRandomReward());
                m_leftMostSpinnerSlot = m_spinnerSlots[nextIndex];
            }

            // The stop check uses a threshold rather than zero, and iTween.Stop cancels the rest
            // of the deceleration tween. Nothing snaps the strip into place, so the winner is
            // whichever slot stopped closest to x = 0.
            if ((m_braking == true) && (m_currentSpeed <= GameConstants.WHEEL_OF_FORTUNE_BRAKING_SPEED_THRESHOLD))
            {
                m_spinning = false;
                m_braking = false;
                iTween.Stop(gameObject);
      
                m_winningSlot = FindCenterSlot();
                m_winningSlot.ShowRewardFX();
                AudioManager.instance.Play("WheelWin");
  
                m_currentSpeed = 0f;   
                // Starts the reward delay. The else branch below hands over the reward once more
                // than WHEEL_OF_FORTUNE_REWARD_DELAY seconds have passed.
                m_rewardTimer = Time.time;
                m_waitingForRewardTimer = true;
            }
        }
        else if (m_waitingForRewardTimer == true)
        {
            if ((Time.time - m_rewardTimer) > GameConstants.WHEEL_OF_FORTUNE_REWARD_DELAY)
            {
                m_waitingForRewardTimer = false;
                // Runs once per spin because the flag is cleared first. The controller then saves
                // the reward, shows a toast and resets this view.
                m_wheelOfFortuneController.OnSpinCompleted(m_winningSlot.rewardType);
            }
        }
    }

    public void Show()
    {
        // Must come first: the slots, the black fill image and the rect transforms used below are
        // created or fetched there.
        InitializeIfNecessary();
        UpdateFunds();
        SetSlotRewards();
        gameObject.SetActive(true);
        // Controls stay off during the drop-in. They come back through OnWheelMoveInComplete and
        // CheckForTutorial, either at once via Reset or at the tutorial's end.
        DisableAllControls();
        m_rectTransform.anchoredPosition = Vector2.zero;
        FadeInBlackFill();

        // The window starts one screen height up and tweens to y 0 with an overshooting ease.
        m_wheelOfFortuneRectTransform.anchoredPosition = new Vector2(0f, Screen.height);

        iTween.MoveTo(WheelOfFortuneWindow, iTween.Hash(
                                            "y", 0,
                                            "time", GameConstants.WHEEL_OF_FORTUNE_OPEN_CLOSE_TIME,
                                            "oncomplete", "OnWheelMoveInComplete",
                                            "oncompletetarget", gameObject,
                                            "easetype", iTween.EaseType.easeOutBack));
    }

    public void SetWheelOfFortuneController(WheelOfFortuneController controller)
    {
        m_wheelOfFortuneController = controller;       
    }

    public void EnableAllControls()
    {
        m_closable = true;
        spinButton.Enable();
        superSpinButton.Enable();
        FortunaBox.Enable();
        SuperForuntaBox.Enable();
    }

    public void DisableAllControls()
    {
        m_closable = false;
        spinButton.Disable(true);
        superSpinButton.Disable(true);
        FortunaBox.Disable(true);
        SuperForuntaBox.Disable(true);
    }

    public void Close()
    {
        // Ignored while controls are disabled, for example during a spin or while a dialog or ad
        // offer is open.
        if (m_closable == true)
        {
            DisableAllControls();
            FadeOutBlackFill();

            // Slides the window up by this object's rect height. OnWheelClosed then deactivates
            // the object and lets the controller run its close action.
            iTween.MoveTo(WheelOfFortuneWindow, iTween.Hash(
                                                "y", m_rectTransform.rect.height,
                                                "time", GameConstants.WHEEL_OF_FORTUNE_OPEN_CLOSE_TIME,
                                                "oncomplete", "OnWheelClosed",
                                                "oncompletetarget", gameObject,
                                                "easetype", iTween.EaseType.easeInBack));
        }
    }

    private void OnWheelMoveInComplete()
    {
        m_wheelOfFortuneController.CheckForTutorial();
    }

    private void OnWheelClosed()
    {
        gameObject.SetActive(false);
        m_wheelOfFortuneController.OnWheelCloseAnimationDisplayed();
    }

    private void InitializeIfNecessary()
    {
        if (m_initialized == false)
        {
            m_wheelOfFortuneRectTransform = WheelOfFortuneWindow.GetComponent<RectTransform>();

            // These lambdas read the controller field at click time.
            FortunaBox.SetOnClick(() => { m_wheelOfFortuneController.OnFortunaInfoClicked(false); });
            SuperForuntaBox.SetOnClick(() => { m_wheelOfFortuneController.OnFortunaInfoClicked(true); });
            // A tap on this object itself, which also carries the black fill image, closes the
            // window.
            SetOnClick(Close);

            m_blackFill = GetComponent<Image>();
            m_rectTransform = GetComponent<RectTransform>();       

            CreateSlots();

            // These method groups capture the controller instance right now, so the controller
            // must already be set. Reset binds the same handlers again.
            spinButton.SetOnClick(m_wheelOfFortuneController.OnSpinClicked);
            superSpinButton.SetOnClick(m_wheelOfFortuneController.OnSuperSpinClicked);

            m_initialized = true;
        }
    }

    private SpinnerSlot GetLastSpinnerSlot()
    {
        // The rightmost slot is the one just before the leftmost in list order, wrapping around.
        // Leftmost index 0 gives 5; leftmost 3 gives 2.
        int currentIndex = m_spinnerSlots.IndexOf(m_leftMostSpinnerSlot);
        int lastIndex = currentIndex - 1;

        if (lastIndex == -1)
        {
            lastIndex = m_spinnerSlotsCount - 1;
        }

        return m_spinnerSlots[lastIndex];
    }

    private SpinnerSlot FindCenterSlot()
    {
        // Linear search for the smallest |x|. The strict < keeps the lower index on a tie.
        float smallestDistanceToZero = int.MaxValue;
        int resultIndex = int.MaxValue;

        for (int i = 0; i < m_spinnerSlotsCount; i++)
        {
            if (Mathf.Abs(m_spinnerSlots[i].GetPosition().x) < smallestDistanceToZero)
            {
                smallestDistanceToZero = Mathf.Abs(m_spinnerSlots[i].GetPosition().x);
                resultIndex = i;
            }
        }

        return m_spinnerSlots[resultIndex];
    }

    private void CreateSlots()
    {
        m_spinnerSlotsCount = 6;
       
        // Six slots over five widths cover one slot width more than the strip. For a strip 1000
        // wide: width is 200, death x is -500 - 100 = -600, and the slots start at -600, -400,
        // -200, 0, 200 and 400.
        m_spinnerSlotWidth = slotsRectTransform.sizeDelta.x / (m_spinnerSlotsCount - 1);
        m_spinnerSlotHeight = slotsRectTransform.sizeDelta.y;
        m_deathPosition = new Vector2(-slotsRectTransform.sizeDelta.x / 2f - m_spinnerSlotWidth / 2f, 0f);

        for (int i = 0; i < m_spinnerSlotsCount; i++)
        {
            m_gameObjectCache = Instantiate(slotPrefab);
            m_spinnerSlotCache = m_gameObjectCache.GetComponent<SpinnerSlot>();

            m_spinnerSlotCache.transform.SetParent(slotsRectTransform.transform);
            m_spinnerSlotCache.name = "SpinnerSlot_" + i;
            m_spinnerSlotCache.index = i;

            m_spinnerSlotCache.SetSize(new Vector2(m_spinnerSlotWidth, m_spinnerSlotHeight));
            m_spinnerSlotCache.SetPosition(new Vector2(m_deathPosition.x + (i * m_spinnerSlotWidth), 0f));

            m_spinnerSlots.Add(m_spinnerSlotCache);
        }

        m_leftMostSpinnerSlot = m_spinnerSlots[0];
    }

    private void SetSlotRewards()
    {
        int slotCount = m_spinnerSlots.Count;
        RewardType[] rewardTypes = System.Enum.GetValues(typeof(RewardType)) as RewardType[];
        int rewardTypeCount = rewardTypes.Length;

        for (int i = 0; i < slotCount; i++)
        {
            // Initial faces are picked by index from RewardType's declared values, with the upper
            // bound three below the count. They use neither the weighted pool nor the tallies.
            int randomIndex = RandomNumber.Between(0, rewardTypeCount - 3);
            m_spinnerSlots[i].SetRewardType(rewardTypes[randomIndex]);
        }
    }

    /// <summary>
    /// Shuffles the whole pool and takes the first item. Each item's chance is its share of the 1000
    /// entries, for example 600 of 1000 for COINS_100 on the normal wheel.
    /// </summary>
    private RewardType GetNextRandomReward()
    {
        m_rewardPool.Shuffle();
        m_RewardTypeCache = m_rewardPool[0];

        switch (m_RewardTypeCache)
        {
            case RewardType.COINS_100:
                m_coins100++;
                break;

            case RewardType.COINS_200:
                m_coins200++;
                break;

            case RewardType.COINS_500:
                m_coins500++;
                break;

            case RewardType.TELEPORT:
                m_teleports++;
                break;

            case RewardType.FREEZE:
                m_freezes++;
                break;

            case RewardType.LIGHTNING:
                m_lightnings++;
                break;
        }

        // m_items counts every draw, including types not listed in the switch.
        m_items++;
        return m_RewardTypeCache;
    }

    public void Spin(WheelMode wheelMode, List<RewardType> rewardPool)
    {
        // The pool and mode are replaced even when a spin is already running; only the tween start
        // below is guarded.
        m_rewardPool = rewardPool;

        if (m_winningSlot != null)
        {
            m_winningSlot.HideRewardFX();
            m_winningSlot = null;
        }

        m_wheelMode = wheelMode;

        // Effects from the previous mode are cleared first. Then SUPER turns on the super effects
        // and every slot's fortuna effect, while NORMAL plays the spent-voucher effect.
        int count = SuperFortunaFX.Count;

        for (int i = 0; i < count; i++)
        {
            SuperFortunaFX[i].Stop();
        }

        count = m_spinnerSlots.Count;

        for (int i = 0; i < count; i++)
        {
            m_spinnerSlots[i].ShowFortunaFX(false);
        }

        if (m_wheelMode == WheelMode.SUPER)
        {
            count = SuperFortunaFX.Count;

            for (int i = 0; i < count; i++)
            {
                SuperFortunaFX[i].Play();
            }

            count = m_spinnerSlots.Count;

            for (int i = 0; i < count; i++)
            {
                m_spinnerSlots[i].ShowFortunaFX(true);
            }
        }
        else
        {
            FortunaSpentFX.Play();
        }

        if ((m_braking == false) && (m_spinning == false))
        {
            m_spinning = true;
            m_closable = false;
            DisableAllControls();

            // OnSpeedUpdate writes each tweened value into m_currentSpeed. FixedUpdate notices
            // when this tween is gone and calls Brake.
            iTween.ValueTo(gameObject, iTween.Hash(
                                       "from", 0,
                                       "to", GameConstants.WHEEL_OF_FORTUNE_MAX_SPEED,
                                       "time", GameConstants.WHEEL_OF_FORTUNE_TIME_TO_MAX_SPEED,
                                       "onupdate", "OnSpeedUpdate",
                                       "easetype", iTween.EaseType.easeOutCubic));

            if (m_winningSlot != null)
            {
                m_winningSlot.HideRewardFX();
            }
        }
    }

    public void Brake()
    {
        // The active mode's button is disabled on every call, but the deceleration tween starts
        // only once per spin.
        if (m_wheelMode == WheelMode.NORMAL)
        {
            spinButton.Disable(true);
            spinButton.ShowHideState(true);
        }
        else if (m_wheelMode == WheelMode.SUPER)
        {
            superSpinButton.Disable(true);
            superSpinButton.ShowHideState(true);
        }

        if ((m_spinning == true) && (m_braking == false))
        {
            m_braking = true;

            // Decelerates from the current speed toward 0. FixedUpdate ends the spin as soon as
            // the speed reaches the threshold, before the tween gets to 0.
            iTween.ValueTo(gameObject, iTween.Hash(
                                       "from", m_currentSpeed,
                                       "to", 0,
                                       "time", GameConstants.WHEEL_OF_FORTUNE_TIME_TO_STOP,
                                       "onupdate", "OnSpeedUpdate",
                                       "easetype", iTween.EaseType.easeOutQuart));
        }
    }

    public void UpdateFunds()
    {
        // Pads single digits to two places: 7 shows as 07, while 12 stays 12.
        if (DataManager.Instance.PlayerData.fortunaCoins < 10)
        {
            voucherCount.text = "0" + DataManager.Instance.PlayerData.fortunaCoins;
        }
        else
        {
            voucherCount.text = DataManager.Instance.PlayerData.fortunaCoins.ToString();
        }

        if (DataManager.Instance.PlayerData.superFortunaCoins < 10)
        {
            superVoucherCount.text = "0" + DataManager.Instance.PlayerData.superFortunaCoins;
        }
        else
        {
            superVoucherCount.text = DataManager.Instance.PlayerData.superFortunaCoins.ToString();
        }

        UpdateButtonTexts();
    }

    public void Reset()
    {
        // Ends a spin or the tutorial. It restores button state and labels, rebinds the spin
        // handlers and enables every control, which also makes the window closable.
        m_items = 0;
        m_closable = true;
        spinButton.ShowHideState(false);
        superSpinButton.ShowHideState(false);
        UpdateButtonTexts();
        spinButton.SetOnClick(m_wheelOfFortuneController.OnSpinClicked);
        superSpinButton.SetOnClick(m_wheelOfFortuneController.OnSuperSpinClicked);
        EnableAllControls();
    }

    public void FadeInBlackFill()
    {
        // Alpha is zeroed first so the fade always starts from transparent; the tween then raises
        // it to 0.75.
        m_blackFill.color = new Color(m_blackFill.color.r, m_blackFill.color.g, m_blackFill.color.b, 0f);

        iTween.ValueTo(gameObject, iTween.Hash(
                                   "from", 0f,
                                   "to", 0.75f,
                                   "time", GameConstants.BACKGROUND_BLACK_FILL_FADE_IN_OUT_TIME,
                                   "onupdate", "BlackFillAlphaCallback",
                                   "easetype", iTween.EaseType.easeOutQuad));
    }

    public void FadeOutBlackFill()
    {
        // Always starts from 0.75, whatever the current alpha is.
        iTween.ValueTo(gameObject, iTween.Hash(
                                   "from", 0.75f,
                                   "to", 0f,
                                   "time", GameConstants.BACKGROUND_BLACK_FILL_FADE_IN_OUT_TIME,
                                   "onupdate", "BlackFillAlphaCallback",
                                   "easetype", iTween.EaseType.easeOutQuad));
    }

    private void BlackFillAlphaCallback(float value)    
    {
        m_blackFill.color = new Color(m_blackFill.color.r, m_blackFill.color.g, m_blackFill.color.b, value);
    }

    private void OnSpeedUpdate(float value)
    {
        m_currentSpeed = value;
    }

    private void UpdateButtonTexts()
    {
        // With no vouchers the label reads EXTRA, matching the controller, which then offers an ad
        // instead of spending a voucher.
        if (DataManager.Instance.PlayerData.fortunaCoins > 0)
        {
            spinButton.buttonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.BUTTON_SPIN);
        }
        else
        {
            spinButton.buttonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.BUTTON_EXTRA);
        }

        if (DataManager.Instance.PlayerData.superFortunaCoins > 0)
        {
            superSpinButton.buttonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.BUTTON_SPIN);
        }
        else
        {
            superSpinButton.buttonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.BUTTON_EXTRA);
        }
    }
}
