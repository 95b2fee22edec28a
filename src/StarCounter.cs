/*
 * Drives the star meter shown during a puzzle: a fill bar that drains one segment per turn, three
 * star-limit markers placed along it, and a counter of turns left before the next limit. SetLimits
 * must come first, since Reset, the turn handler and the limit fade all read the stored limits and
 * turn count. Animations run through iTween value tweens whose update callbacks are named by
 * string, so those private methods must keep their names. When the refill tween ends, the Puzzle
 * set through SetPuzzleView is told.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class StarCounter : MonoBehaviour
{
	public Canvas canvas;
	public ParticleSystem starCounterHighlightFX;
	public ParticleSystem turnCounterHighlightFX;

	public RectTransform threeStarRectTransform;
	public RectTransform twoStarRectTransform;
	public RectTransform oneStarRectTransform;

	public GameObject TurnCounter;
	public TextMeshProUGUI TurnCountText;

	public CanvasGroup threeStarCanvasGroup;
	public CanvasGroup twoStarCanvasGroup;
	public CanvasGroup oneStarCanvasGroup;

	public RectTransform fillingRectTransform;
	public Image fillingImage;

    private int m_maxTurns;
	private int m_availableTurns;

	private int m_threeStarLimit;
	private int m_twoStarLimit;
	private int m_oneStarLimit;

	private string m_starLimitAnimationCallback;
	private CanvasGroup m_nextLimitToFade;

    private Puzzle m_puzzleView;

	/// <summary>
	/// While false, OnDefaultTurnDisplayed ignores turns, so the bar and counter stay where they
	/// are.
	/// </summary>
	private bool m_updating = true;
	public bool Updating
	{
		private get { return m_updating; }
		set { m_updating = value; }
	}

	private CanvasGroup m_turnCounterCanvasGroup;
	private int m_turnsUntilLimit;

    private void Awake()
	{
		m_turnCounterCanvasGroup = TurnCounter.GetComponent<CanvasGroup>();
	}

	private void OnEnable()
	{
		fillingImage.fillAmount = 0;

		threeStarCanvasGroup.alpha = 0;
		twoStarCanvasGroup.alpha = 0;
		oneStarCanvasGroup.alpha = 0;

		TurnCountText.text = string.Empty;
	}

    public void SetPuzzleView(Puzzle view)
    {
        m_puzzleView = view;
    }

	/// <summary>
	/// Both counters drop by one per turn; for example, 15 of 20 turns left animates the fill
	/// toward 0.75.
	/// </summary>
	public void OnDefaultTurnDisplayed()
	{
		if (m_updating)
		{
			m_availableTurns--;
			m_turnsUntilLimit--;
			Refresh(m_availableTurns, m_maxTurns);
		}
	}

    public void SetLimits(
        int threeStarLimit, 
        int twoStarLimit,
        int oneStarLimit, 
        int maxAvailableTurns)
    {
        m_maxTurns = maxAvailableTurns;
		m_availableTurns = m_maxTurns;
        
        m_threeStarLimit = threeStarLimit;
        m_twoStarLimit = twoStarLimit;
		m_oneStarLimit = oneStarLimit;

		// Markers sit at the limit times the turn height below their anchor. A 400-unit bar with
		// 20 turns gives 20 units per turn, so a three-star limit of 8 lands at y = -160. All
		// three markers take the three-star marker's x.
		float turnHeight = fillingRectTransform.rect.height / maxAvailableTurns;

		threeStarRectTransform.anchoredPosition = new Vector2(
			threeStarRectTransform.anchoredPosition.x, threeStarLimit * turnHeight * -1);
	
		twoStarRectTransform.anchoredPosition = new Vector2(
			threeStarRectTransform.anchoredPosition.x, twoStarLimit * turnHeight * -1);
	
		oneStarRectTransform.anchoredPosition = new Vector2(
			threeStarRectTransform.anchoredPosition.x, oneStarLimit * turnHeight * -1);
    }

	private void Refresh(int availableTurns, int maxTurns)
	{
		AnimateTurnDecrement((float)availableTurns / (float)maxTurns);
		TurnCountText.text = m_turnsUntilLimit.ToString();
    }

	/// <summary>
	/// Stops every running tween on this object first, so a half-finished drain or fade cannot
	/// fight the refill.
	/// </summary>
	public void Reset()
	{
		iTween.Stop(gameObject);
		
		FillUp();

        m_availableTurns = m_maxTurns;

		TurnCountText.text = m_threeStarLimit.ToString();
        m_turnsUntilLimit = m_threeStarLimit;
	}

	/// <summary>
	/// Called as a limit is passed: it fades that marker out over 2.5 s, fades the turn counter in
	/// over 1 s, and resets the countdown to the next limit.
	/// </summary>
	public void BlinkFadeOutLimit(StarLimitType targetLimit)
    {
		m_starLimitAnimationCallback = string.Empty;

		switch (targetLimit)
		{
			case StarLimitType.THREE:
				m_starLimitAnimationCallback = "FadeOutThreeStarLimit";
				// With a three-star limit of 8 and a two-star limit of 12, the counter shows 12 -
				// 8 - 1 = 3.
				m_turnsUntilLimit = m_twoStarLimit - m_threeStarLimit - 1;
				break;

			case StarLimitType.TWO:
				m_starLimitAnimationCallback = "FadeOutTwoStarLimit";
				m_turnsUntilLimit = m_oneStarLimit - m_twoStarLimit - 1;
				break;

			case StarLimitType.ONE:
				m_starLimitAnimationCallback = "FadeOutOneStarLimit";
				// After the last limit, the counter shows the turns still available.
				m_turnsUntilLimit = m_availableTurns;
				break;
		}

		TurnCountText.text = m_turnsUntilLimit.ToString();
		iTween.ValueTo(gameObject,
		iTween.Hash("from", 1, "to", 0, "time", 2.5f,
		"onupdate", m_starLimitAnimationCallback, "easetype", iTween.EaseType.easeInBounce));

		iTween.ValueTo(gameObject,
		iTween.Hash("from", 0, "to", 1, "time", 1.0f,
		"onupdate", "CounterAnimationCallback", "easetype", iTween.EaseType.easeInOutBounce));
    }

	private void FillUp()
	{
		// Tweens from the current fill, so a partly drained bar refills only the remaining share;
		// the callback also raises all three markers to the same value.
		iTween.ValueTo(gameObject,
		iTween.Hash("from", fillingImage.fillAmount, "to", 1, "time", 1.5f,
		"onupdate", "FillUpCallback", "oncomplete", "OnFillUpCompleteCallback",
		"easetype", iTween.EaseType.easeOutBounce));
	}

	private void CounterAnimationCallback(float value)
	{
		m_turnCounterCanvasGroup.alpha = value;
    }
	
	/// <summary>
	/// Counts any tween on this object, including turn drains and limit fades, not only the refill.
	/// </summary>
	public bool IsFinishedResetting()
	{
		return iTween.Count(gameObject) == 0;
	}

	public void HideLimitsAndFilling()
	{
		threeStarCanvasGroup.alpha = 0;
		twoStarCanvasGroup.alpha = 0;
		oneStarCanvasGroup.alpha = 0;

		fillingImage.fillAmount = 0;
	}

	public void Show(bool showStarCounter, bool showTurnCounter)
	{
		gameObject.SetActive(showStarCounter);

		TurnCounter.SetActive(showTurnCounter);
	}

	public void Highlight(bool topLayer, bool highlightStarCounter, bool highlightTurnCounter)
	{
		// Top layer uses sort order 2 on the highlight layer; otherwise it uses order 1 on the
		// foreground layer.
		canvas.sortingLayerName = topLayer ? GameConstants.LAYER_NAME_HIGHLIGHT : GameConstants.LAYER_NAME_FOREGROUND;
		canvas.sortingOrder = topLayer ? 2 : 1;

		starCounterHighlightFX.gameObject.SetActive(highlightStarCounter);
		turnCounterHighlightFX.gameObject.SetActive(highlightTurnCounter);
    }

	private void AnimateTurnDecrement(float targetValue)
	{
		iTween.ValueTo(gameObject,
		iTween.Hash("from", fillingImage.fillAmount, "to", targetValue, "time", 1.0f,
		"onupdate", "FadeOutFillingSegment", 
		"easetype", iTween.EaseType.easeOutQuad));
	}

	private void FadeOutThreeStarLimit(float val)
	{
		threeStarCanvasGroup.alpha = val;
	}

	private void FadeOutTwoStarLimit(float val)
	{
		twoStarCanvasGroup.alpha = val;
	}

	private void FadeOutOneStarLimit(float val)
	{
		oneStarCanvasGroup.alpha = val;
	}

	private void FillUpCallback(float val)
	{
		threeStarCanvasGroup.alpha = val;
		twoStarCanvasGroup.alpha = val;
		oneStarCanvasGroup.alpha = val;
		fillingImage.fillAmount = val;
	}

	/// <summary>
	/// Requires SetPuzzleView to have been called before the 1.5 s refill finishes.
	/// </summary>
	private void OnFillUpCompleteCallback()
	{
		m_puzzleView.OnStarCounterFillUpComplete();
	}

	private void FadeOutFillingSegment(float val)
	{
		fillingImage.fillAmount = val;
	} 
}
