/*
 * Keeps the board of a grid flip puzzle as a row-major list of token states and works out what
 * each tap does. A default turn inverts the tapped token and every orthogonal neighbour that is
 * SOLVED or UNSOLVED. The freeze, teleport and lightning items lock a token, swap two tokens or
 * flip one token alone. PuzzleController is told of every computed result, and LevelBuilder builds
 * the playfield and hands the states back through OnLevelBuildComplete. Solvability and hint
 * searches run on a new thread through SolveUtil and report back through the ISolveUtilListener
 * callbacks. Item uses are queued so that CheckRewindState can undo them one per call, and until
 * PlayerData.tutorialPuzzleCompleted is set, taps must match a fixed list of tutorial steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fabric.Answers;
using System.Threading;

/// <summary>
/// Implements ISolveUtilListener so that SolveUtil can report solvability and hint results to this
/// model. SetPuzzleController must be called before any method that notifies the controller, which
/// is most of them.
/// </summary>
public class PuzzleModel : ISolveUtilListener
{
    private PuzzleController m_puzzleController;
    private LevelBuilder m_levelBuilder;
    /// <summary>
    /// States as LevelBuilder delivered them; Reset copies these back into m_tokenStates wherever
    /// the two lists differ.
    /// </summary>
    private List<TokenState> m_originalTokenStates;
    /// <summary>
    /// Live state per cell, indexed as row * m_cols + column; the length is m_cols * m_rows.
    /// </summary>
    private List<TokenState> m_tokenStates;
    private int m_cols;
    private int m_rows;
    /// <summary>
    /// Refilled by ComputeNeighbours on every default turn instead of allocating a new list.
    /// </summary>
    private List<int> m_totalNeighbourIndicesCache;
    /// <summary>
    /// Neighbours actually inverted by the last default turn; passed to the controller so the view
    /// animates only those.
    /// </summary>
    private List<int> m_flippableNeighbourIndices;
    /// <summary>
    /// Indices whose state Reset had to change, sent to the controller so only those tokens are
    /// redrawn.
    /// </summary>
    private List<int> m_tokenIndicesResetDelta;
    private List<int> m_tokenIndicesToFlip;
    private Difficulty m_difficulty;
    /// <summary>
    /// Target minimum number of moves; it becomes the three-star limit and sets how many hints are
    /// shown.
    /// </summary>
    private int m_desiredRequiredSteps;
    private int m_desiredFlippables; // The number of flipable tokens desired in the field. The sum of solvable and unsolvable tokens.
    private bool m_puzzleCurrentlySolvable = true;
    /// <summary>
    /// Set to 3 by Reset and lowered by one each time CheckStarLimits finds a newly crossed limit.
    /// </summary>
    private int m_starsCollected;
    private int m_currentTurn;
    /// <summary>
    /// Turn limits filled by CreateAndSetRules, two turns apart; going past one costs a star, and
    /// reaching m_gameOverLimit ends the game.
    /// </summary>
    private int m_threeStarLimit;
    private int m_twoStarLimit;
    private int m_oneStarLimit;
    private int m_gameOverLimit;
    /// <summary>
    /// Each flag makes its limit cost a star only once per attempt; Reset clears them.
    /// </summary>
    private bool m_threeStarLimitExceeded;
    private bool m_twoStarLimitExceeded;
    private bool m_oneStarLimitExceeded;
    private IPuzzleResultListener m_puzzleResultListener;
    private Thread m_solveThread;
    /// <summary>
    /// Full move set from the last hint search; only a prefix of it is copied into m_hintIndices
    /// for display.
    /// </summary>
    private HashSet<int> m_solution;
    private HashSet<int> m_hintIndices;
    /// <summary>
    /// NONE means taps are default turns; any other value routes taps to ComputeTurnWithItem.
    /// </summary>
    private ItemType m_activeItem;
    /// <summary>
    /// Each shell keeps a frozen token's index and the state it had before freezing, so the state
    /// can be restored on unfreeze.
    /// </summary>
    private List<TokenShell> m_frozenTokenShells;
    /// <summary>
    /// Active is true between the first and second teleport tap; Index and State remember the
    /// chosen origin until the swap.
    /// </summary>
    private TokenShell m_teleportOrigin;
    private TokenState m_teleportDestinationState;
    private int m_unfreezeTokenTargetAmount;
    /// <summary>
    /// Undo queue: CheckRewindState handles the front entry, then dequeues it. Handling FREEZE
    /// enqueues UNFREEZE at the back, so that undo runs after the entries behind it.
    /// </summary>
    private Queue<TurnType> m_recordedItems;
    private List<int> m_frozenIndices; // currently frozen token indices. used to assign to paused texts of tokens highlighting frozen tokens.
    private List<int> m_unfreezeIndices; // used for notifying the view which tokens to animate during default unfreeze turn. also used for unfreeze from item.
    /// <summary>
    /// Only the most recent default turn made while tokens were frozen is kept here for undo.
    /// </summary>
    private int m_unfreezeDefaultTurnIndex; // default turn index, in which an unfreeze gets initiated.
    private List<TokenShell> m_recordedFrozenTokens; // frozen tokens that are added via item or set back via unfreeze
    /// <summary>
    /// Single slots, so the teleport and lightning undo data hold only the latest use of each item.
    /// </summary>
    private TokenShell m_recordedTeleportOrigin;
    private TokenShell m_recordedTeleportDestination;
    private int m_recordedLightningIndex;
    private bool m_tutorialsLoaded = false;
    /// <summary>
    /// Tutorial level of the current category; steps that keep the level read their target indices
    /// from it.
    /// </summary>
    private TutorialLevel m_tutorialLevelCache;
    private TutorialLevel m_tutorialLevelDefaultTurn;
    private TutorialLevel m_tutorialLevelStarCounter;
    private TutorialLevel m_tutorialLevelTurnCounter;
    private TutorialLevel m_tutorialLevelFreeze;
    private TutorialLevel m_tutorialLevelTeleport;
    private TutorialLevel m_tutorialLevelLightning;
    /// <summary>
    /// Tokens the tutorial arrows point at; a correct default tap removes its index, so each arrow
    /// is accepted once.
    /// </summary>
    private List<int> m_tutorialArrowIndices;
    private List<TutorialStep> m_tutorialSteps;
    /// <summary>
    /// int.MinValue means no step has been chosen yet, and ComputeTutorial then loads the saved
    /// step from PlayerData.
    /// </summary>
    private int m_currentTutorialStepIndex = int.MinValue;
    private TutorialStep m_currentTutorialStep;
    private bool m_gameWon = false;
    /// <summary>
    /// Counts resets from the button that follow real moves; the third one sets m_recommendHint,
    /// and ComputeHints clears both.
    /// </summary>
    private int m_resetCount = 0;
    private bool m_recommendHint = false;

    /// <summary>
    /// Kind of action that IsCorrectTutorialAction checks against the current tutorial step.
    /// </summary>
    private enum TutorialCategory
    {
        DEFAUL_TURN,
        FREEZE,
        TELEPORT,
        LIGHTNING
    }

    public PuzzleModel()
    {
        // The builder gets this model so that it can report finished playfields through
        // OnLevelBuildComplete.
        m_levelBuilder = new LevelBuilder(this);
        m_originalTokenStates = new List<TokenState>();
        m_tokenStates = new List<TokenState>();
        m_totalNeighbourIndicesCache = new List<int>();
        m_flippableNeighbourIndices = new List<int>();
        m_tokenIndicesResetDelta = new List<int>();
        m_activeItem = ItemType.NONE;
        m_solution = new HashSet<int>();
        m_hintIndices = new HashSet<int>();
        m_frozenTokenShells = new List<TokenShell>();
        m_recordedFrozenTokens = new List<TokenShell>();
        m_recordedItems = new Queue<TurnType>();
        m_tokenIndicesToFlip = new List<int>();
        m_frozenIndices = new List<int>();
        m_unfreezeIndices = new List<int>();
        m_tutorialArrowIndices = new List<int>();
        m_tutorialSteps = new List<TutorialStep>();
    }

    public void SetPuzzleResultListener(IPuzzleResultListener listener)
    {
        m_puzzleResultListener = listener;
    }

    public void SetPuzzleController(PuzzleController controller)
    {
        m_puzzleController = controller;
    }

    /// <summary>
    /// Logs the level end to Answers only when the analytics privacy preference is stored as 1,
    /// then always passes the star count to the result listener, which must be set beforehand.
    /// </summary>
    public void SendPuzzleResult()
    {
        if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
        {
            Answers.LogLevelEnd(DataManager.Instance.PlayerData.skillRating.ToString(), m_starsCollected);
        }

        m_puzzleResultListener.SetPuzzleResult(m_starsCollected);
    }

    /// <summary>
    /// Attributes must be computed first, because CreateAndSetRules derives every limit from
    /// m_desiredRequiredSteps.
    /// </summary>
    public void CreateLevelData(Difficulty difficulty)
    {
        m_difficulty = difficulty;
        CreateLevelAttributes(difficulty);
        CreateAndSetRules();
        m_puzzleController.TransmitStarLimits(m_threeStarLimit, m_twoStarLimit, m_oneStarLimit, m_gameOverLimit);
    }

    public void CreateTokenPool(Transform tokenPoolTransform)
    {
        m_levelBuilder.BuildTokenPool(tokenPoolTransform);
    }

    public void BuildLevel(Transform tokenParentTransform)
    {
        // Clears the frozen and hint lists without restoring token states, since the new playfield
        // replaces the whole board.
        this.CleanPlayfield();
        m_levelBuilder.CreatePlayfield(tokenParentTransform, m_cols, m_rows, m_desiredFlippables, m_desiredRequiredSteps);
        m_resetCount = 0;
    }

    private void CleanPlayfield()
    {
        m_frozenIndices.Clear();
        m_frozenTokenShells.Clear();
        m_recordedFrozenTokens.Clear();
        m_hintIndices.Clear();
        // Forced so that the item bar resets even during the tutorial, where DeselectItem
        // otherwise does nothing.
        this.DeselectItem(true);
    }

    public void RecreateOldPlayfield()
    {
        m_levelBuilder.RecreateOldPlayfield();
    }

    /// <summary>
    /// Routes a tap by board state and item mode. Tapping a frozen token with no item active lifts
    /// the freeze for free, without recording or refund, but only once the tutorial is done. Taps
    /// on any other non-flippable state count as touching a block.
    /// </summary>
    public void PlayTurn(int index, bool rewinding)
    {
        if (m_activeItem == ItemType.NONE)
        {
            if (m_tokenStates[index] == TokenState.SOLVED || m_tokenStates[index] == TokenState.UNSOLVED)
            {
                this.ComputeDefaultTurn(index, rewinding);
            }
            else if (m_tokenStates[index] == TokenState.FROZEN && DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
            {
                this.UnfreezeAt(index);
                m_unfreezeIndices.Clear();
                m_unfreezeIndices.Add(index);
                m_puzzleController.OnUnfreezeComputed(m_unfreezeIndices);
                m_puzzleController.EnableControls();
            }
            else
            {
                m_puzzleController.OnBlockTouched();
            }
        }
        else
        {
            this.ComputeTurnWithItem(index);
        }
    }

    /// <summary>
    /// Tokens frozen by an item are returned to their real states first so the solver sees the true
    /// board. The check runs on a new thread, and the answer arrives in OnReceiveSolvabilityResult.
    /// During the tutorial nothing is checked.
    /// </summary>
    public void CheckSolvability()
    {
        if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
        {
            if (m_frozenTokenShells.Count > 0)
            {
                this.ClearFieldFromFrozenTokens();
            }
            SolveUtil.SetSolveUtilListener(this);
            m_solveThread = new Thread(this.ComputeSolvability);
            m_solveThread.Start();
        }
    }

    /// <summary>
    /// Star limits go first, so a win credited by CheckLevelCondition uses the already reduced star
    /// count.
    /// </summary>
    public void CheckField()
    {
        this.CheckStarLimits();
        this.CheckLevelCondition();
    }

    /// <summary>
    /// Ignored during the tutorial unless forced, so the player cannot drop an item the current
    /// step needs. A half-done teleport is cancelled and its origin highlight removed.
    /// </summary>
    public void DeselectItem(bool forceDeselect = false)
    {
        if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted || forceDeselect)
        {
            m_activeItem = ItemType.NONE;
            if (m_teleportOrigin.Active)
            {
                m_teleportOrigin.Active = false;
                m_puzzleController.OnTeleportDeselectComputed(m_teleportOrigin.Index);
            }
            m_puzzleController.OnItemBarDeselectionComputed();
        }
    }

    /// <summary>
    /// Restores the board to its built states and zeroes the turn, star and limit progress. A
    /// button reset after at least one turn raises m_resetCount, and the third such reset
    /// recommends a hint. Any other reset clears the recommendation but keeps the count.
    /// </summary>
    public void Reset(bool resetFromButton = false)
    {
        m_puzzleCurrentlySolvable = true;
        this.ClearRecordings();

        bool hasPlayerMadeTurns = m_currentTurn > 0;
        if (resetFromButton && hasPlayerMadeTurns)
        {
            m_resetCount++;
            if (m_resetCount >= 3)
            {
                m_recommendHint = true;
            }
        }
        else
        {
            m_recommendHint = false;
        }

        // Frozen tokens are restored before the comparison loop so those indices are compared by
        // their real states.
        this.ClearFieldFromFrozenTokens();
        m_starsCollected = 3;
        m_currentTurn = 0;
        m_threeStarLimitExceeded = false;
        m_twoStarLimitExceeded = false;
        m_oneStarLimitExceeded = false;
        m_tokenIndicesResetDelta.Clear();
        m_gameWon = false;
        // Only indices that differ from the original go into the delta, so unchanged tokens are
        // not redrawn.
        for (int i = 0, n = m_cols * m_rows; i < n; i++)
        {
            if (m_tokenStates[i] != m_originalTokenStates[i])
            {
                m_tokenIndicesResetDelta.Add(i);
                m_tokenStates[i] = m_originalTokenStates[i];
            }
        }
        this.ClearHints();
        this.DeselectItem(true);
        // The saved step is compared with the list position of DEFAULT_TURN, which is 0 once
        // LoadTutorials has run.
        bool isDefaultTurnTutorial = !DataManager.Instance.PlayerData.tutorialPuzzleCompleted && DataManager.Instance.PlayerData.tutorialPuzzleStep == m_tutorialSteps.IndexOf(TutorialStep.DEFAULT_TURN);
        m_puzzleController.OnResetComputed(m_tokenIndicesResetDelta, hasPlayerMadeTurns, isDefaultTurnTutorial, m_recommendHint);
    }

    /// <summary>
    /// Clears the hint recommendation and reset count, then searches for a minimum solution on a
    /// new thread. The result arrives in OnReceiveHintResults, with frozen tokens restored first so
    /// the search sees the real board.
    /// </summary>
    public void ComputeHints()
    {
        m_recommendHint = false;
        m_resetCount = 0;
        if (m_frozenTokenShells.Count > 0)
        {
            this.ClearFieldFromFrozenTokens();
        }
        SolveUtil.SetSolveUtilListener(this);
        m_solveThread = new Thread(this.ComputeMinimumSolution);
        m_solveThread.Start();
    }

    /// <summary>
    /// wasSolvable is taken before the update so the controller can tell a change from a repeat. On
    /// success the undo recordings are discarded, so there is nothing left to rewind, and star
    /// limits and the win are checked. The controller is not notified once the game is won.
    /// </summary>
    public void OnReceiveSolvabilityResult(bool solvable)
    {
        bool wasSolvable = m_puzzleCurrentlySolvable;
        if (solvable)
        {
            m_puzzleCurrentlySolvable = true;
            this.ClearRecordings();
            this.CheckStarLimits();
            this.CheckLevelCondition();
        }
        else
        {
            solvable = false;
            m_puzzleCurrentlySolvable = false;
        }

        if (!m_gameWon)
        {
            m_puzzleController.OnSolvabilityCheckComputed(solvable, wasSolvable);
        }
    }

    /// <summary>
    /// Clears old hints and shows part of the solution. The count comes from
    /// m_desiredRequiredSteps: up to 3 gives 1, up to 8 gives half, up to 15 gives a third, and
    /// above that a quarter, all truncated. For example, 8 gives 4, 12 gives 4 and 20 gives 5. The
    /// count is capped at the solution size and taken in the HashSet's enumeration order. An empty
    /// solution shows nothing and sends nothing to the controller.
    /// </summary>
    public void OnReceiveHintResults(HashSet<int> indices, bool solvable, long computationTime)
    {
        this.ClearHints();
        if (solvable)
        {
            m_solution = indices;
            if (indices.Count > 0)
            {
                int amountOfHintsToDisplay = 0;
                if (m_desiredRequiredSteps <= 3)
                {
                    amountOfHintsToDisplay = 1;
                }
                else if ( m_desiredRequiredSteps <= 8)
                {
                    amountOfHintsToDisplay = (int)(m_desiredRequiredSteps / 2f);
                }
                else if (m_desiredRequiredSteps <= 15)
                {
                    amountOfHintsToDisplay = (int)(m_desiredRequiredSteps / 3f);
                }
                else
                {
                    amountOfHintsToDisplay = (int)(m_desiredRequiredSteps / 4f);
                }
                int[] indexArray = new int[m_solution.Count];
                m_solution.CopyTo(indexArray);
                int indexArrayLength = indexArray.Length;
                if (amountOfHintsToDisplay <= indexArrayLength)
                {
                    for (int i = 0; i < amountOfHintsToDisplay; ++i)
                    {
                        m_hintIndices.Add(indexArray[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < indexArrayLength; ++i)
                    {
                        m_hintIndices.Add(indexArray[i]);
                    }
                }

                m_puzzleController.OnHintsComputed(m_hintIndices);
            }
        }
        else
        {
            Debug.LogError("Puzzle is not solvable!");
        }
    }

    /// <summary>
    /// After the tutorial, choosing the item already active deselects it; otherwise the new item
    /// replaces the old one. During the tutorial, item choice is accepted only on the three
    /// SELECT_ITEM steps, and any item type is activated there. A tutorial event is sent only when
    /// the type matches the step, and always before the controller is told of the activation.
    /// </summary>
    public void ActivateItem(ItemType itemType)
    {
        if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
        {
            if (itemType != m_activeItem)
            {
                m_activeItem = itemType;
                m_puzzleController.OnItemActivationComputed(itemType);
            }
            else
            {
                this.DeselectItem();
            }
        }
        else
        {
            if (m_currentTutorialStep == TutorialStep.FREEZE_SELECT_ITEM || m_currentTutorialStep == TutorialStep.TELEPORT_SELECT_ITEM || m_currentTutorialStep == TutorialStep.LIGHTNING_SELECT_ITEM)
            {
                m_activeItem = itemType;
                if (itemType == ItemType.FREEZE && m_currentTutorialStep == TutorialStep.FREEZE_SELECT_ITEM)
                {
                    this.SendTutorialEvent(TutorialEvent.FREEZE_SELECTED);
                }
                else if (itemType == ItemType.TELEPORT && m_currentTutorialStep == TutorialStep.TELEPORT_SELECT_ITEM)
                {
                    this.SendTutorialEvent(TutorialEvent.TELEPORT_SELECTED);
                }
                else if (itemType == ItemType.LIGHTNING && m_currentTutorialStep == TutorialStep.LIGHTNING_SELECT_ITEM)
                {
                    this.SendTutorialEvent(TutorialEvent.LIGHTNING_SELECTED);
                }
                m_puzzleController.OnItemActivationComputed(itemType);
            }
        }
    }

    /// <summary>
    /// After this, CheckRewindState has nothing to undo except the live frozen tokens' state.
    /// </summary>
    public void ClearRecordings()
    {
        m_recordedItems.Clear();
        m_recordedFrozenTokens.Clear();
    }

    /// <summary>
    /// Undoes the front queue entry on each call; the caller repeats until the queue is empty, and
    /// the empty call restores solvability and reports completion. Example with a freeze followed
    /// by a default turn: FREEZE re-freezes the tokens and queues UNFREEZE. DEFAULT_TURN then
    /// re-inverts the same cross, skipping the same frozen tokens. Last, UNFREEZE restores the
    /// states and refunds the freezes.
    /// </summary>
    public void CheckRewindState()
    {
        if (m_recordedItems.Count > 0)
        {
            TurnType recordedTurn = m_recordedItems.Peek();
            switch (recordedTurn)
            {
                case TurnType.FREEZE:
                    m_frozenIndices.Clear();
                    m_unfreezeIndices.Clear();
                    // The recorded shells become live frozen tokens again, so the default-turn
                    // undo that follows skips the same tokens the original turn skipped.
                    for (int i = 0, n = m_recordedFrozenTokens.Count; i < n; ++i)
                    {
                        m_frozenTokenShells.Add(m_recordedFrozenTokens[i]);
                        m_frozenIndices.Add(m_recordedFrozenTokens[i].Index);
                        m_unfreezeIndices.Add(m_recordedFrozenTokens[i].Index);
                        m_tokenStates[m_recordedFrozenTokens[i].Index] = TokenState.FROZEN;
                    }

                    m_recordedFrozenTokens.Clear();
                    m_recordedItems.Enqueue(TurnType.UNFREEZE);
                    m_puzzleController.OnFreezeComputed(m_frozenIndices);
                    break;
                case TurnType.UNFREEZE:
                    // m_unfreezeIndices and m_frozenTokenShells are paired by position; the FREEZE
                    // case filled both in the same order.
                    int unfreezeCount = m_unfreezeIndices.Count;
                    DataManager.Instance.ModifyPlayerDataFunds(unfreezeCount, DataManager.DataType.FREEZE);
                    for (int i = 0; i < unfreezeCount; ++i)
                    {
                        m_tokenStates[m_unfreezeIndices[i]] = m_frozenTokenShells[i].State;
                    }
                    m_frozenTokenShells.Clear();
                    m_puzzleController.OnUnfreezeComputed(m_unfreezeIndices);
                    break;
                case TurnType.TELEPORT:
                    // Both tokens get back their states from before the swap, and one teleport
                    // item is refunded.
                    m_tokenStates[m_recordedTeleportOrigin.Index] = m_recordedTeleportOrigin.State;
                    m_tokenStates[m_recordedTeleportDestination.Index] = m_recordedTeleportDestination.State;
                    DataManager.Instance.ModifyPlayerDataFunds(1, DataManager.DataType.TELEPORT);
                    m_puzzleController.OnTeleportComputed(m_recordedTeleportOrigin.Index, m_recordedTeleportDestination.Index, m_recordedTeleportOrigin.State, m_recordedTeleportDestination.State);
                    break;
                case TurnType.LIGHTNING:
                    // Inverting the same single token again cancels the earlier flip, and one
                    // lightning item is refunded.
                    this.InvertStateAt(m_recordedLightningIndex);
                    DataManager.Instance.ModifyPlayerDataFunds(1, DataManager.DataType.LIGHTNING);
                    m_puzzleController.OnLightningFlipComputed(m_recordedLightningIndex);
                    break;
                case TurnType.DEFAULT_TURN:
                    // A default turn is its own inverse on the same cross, and rewinding=true
                    // stops it from being queued again.
                    this.ComputeDefaultTurn(m_unfreezeDefaultTurnIndex, true);
                    break;
            }
            // Removes the peeked entry, not anything enqueued above, since Enqueue adds at the
            // back; saving keeps the refunded funds.
            m_recordedItems.Dequeue();
            DataManager.Instance.SavePlayerData();
        }
        else
        {
            m_puzzleCurrentlySolvable = true;
            m_puzzleController.OnRewindCompleted();
        }
    }

    /// <summary>
    /// Returns every item-frozen token to its saved state and lists the indices for the view.
    /// m_unfreezeIndices is cleared even when nothing is frozen, and the controller is called only
    /// when something was.
    /// </summary>
    public void ClearFieldFromFrozenTokens()
    {
        m_unfreezeIndices.Clear();
        int n = m_frozenTokenShells.Count;
        if (n > 0)
        {
            for (int i = 0; i < n; ++i)
            {
                m_tokenStates[m_frozenTokenShells[i].Index] = m_frozenTokenShells[i].State;
                m_unfreezeIndices.Add(m_frozenTokenShells[i].Index);
            }
            m_frozenTokenShells.Clear();

            m_puzzleController.OnUnfreezeComputed(m_unfreezeIndices);
        }
    }

    /// <summary>
    /// During the tutorial the tap must match the current step, or controls are re-enabled and
    /// nothing changes. The tapped token is inverted, and so is each neighbour that is SOLVED or
    /// UNSOLVED; frozen and other tokens are left alone. With 4 columns, tapping index 5 considers
    /// 4, 1, 6 and 9. While any token is frozen, the turn is not counted and is queued for undo
    /// instead.
    /// </summary>
    private void ComputeDefaultTurn(int index, bool rewinding)
    {
        if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted || IsCorrectTutorialAction(TutorialCategory.DEFAUL_TURN, index))
        {
            if (!DataManager.Instance.PlayerData.tutorialPuzzleCompleted && m_tutorialSteps[m_currentTutorialStepIndex] <= TutorialStep.TURN_COUNTER) // only in the first three steps, where we highlight the tokens... ugly, as it relies on the order of tutorial steps
            {
                m_tutorialArrowIndices.Remove(index);
                m_puzzleController.RemoveTokenHighlight(index);
            }
            
            // InvertStateAt leaves non-flippable states unchanged, so the tapped token needs no
            // separate check here.
            this.InvertStateAt(index);

            this.ComputeNeighbours(index, m_totalNeighbourIndicesCache);
            int neighbourCount = m_totalNeighbourIndicesCache.Count;
            m_flippableNeighbourIndices.Clear();
            m_tokenIndicesToFlip.Clear();
            m_tokenIndicesToFlip.Add(index);
            for (int i = 0; i < neighbourCount; ++i)
            {
                if (m_tokenStates[m_totalNeighbourIndicesCache[i]] == TokenState.SOLVED || m_tokenStates[m_totalNeighbourIndicesCache[i]] == TokenState.UNSOLVED)
                {
                    this.InvertStateAt(m_totalNeighbourIndicesCache[i]);
                    m_flippableNeighbourIndices.Add(m_totalNeighbourIndicesCache[i]);
                    m_tokenIndicesToFlip.Add(m_totalNeighbourIndicesCache[i]);
                }
            }

            bool isTokenMarkedByHint = this.IsTokenMarkedByHint(index);
            if (isTokenMarkedByHint)
            {
                // A hinted token that is tapped stops being a hint, and the controller is told
                // through isTokenMarkedByHint.
                m_hintIndices.Remove(index);
            }
            if (m_frozenTokenShells.Count > 0)
            {
                m_unfreezeDefaultTurnIndex = index;

                if (!rewinding)
                {
                    m_recordedItems.Enqueue(TurnType.DEFAULT_TURN);
                }
                m_puzzleController.OnDefaultTurnComputed(index, m_flippableNeighbourIndices, isTokenMarkedByHint, true);
            }
            else
            {
                m_currentTurn++;
                m_puzzleController.OnDefaultTurnComputed(index, m_flippableNeighbourIndices, isTokenMarkedByHint, false);
            }
        }
        else
        {
            Debug.Log("KB: enabling all controls, because tutorial is not completed and is not correct tutorial action...");
            m_puzzleController.EnableControls();
        }
    }

    /// <summary>
    /// Only called when an item is active; NONE is handled by PlayTurn.
    /// </summary>
    private void ComputeTurnWithItem(int index)
    {
        switch (m_activeItem)
        {
            case ItemType.FREEZE:
                this.Freeze(index);
                break;

            case ItemType.TELEPORT:
                this.Teleport(index);
                break;

            case ItemType.LIGHTNING:
                this.LightningFlip(index);
                break;
        }
    }

    /// <summary>
    /// Freezes a SOLVED or UNSOLVED token, keeping its previous state in a shell that goes into
    /// both the live and the recorded lists. FREEZE is queued once per recording span, so one undo
    /// step re-freezes every recorded token. m_frozenIndices holds just the new index, so the view
    /// animates only that token. Funds are charged only after the tutorial.
    /// </summary>
    private void Freeze(int index)
    {
        if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted || IsCorrectTutorialAction(TutorialCategory.FREEZE, index))
        {
            if (this.CheckFlippability(index))
            {
                m_frozenIndices.Clear();
                TokenShell frozenToken = new TokenShell();
                frozenToken.Index = index;
                frozenToken.State = m_tokenStates[index];
                m_frozenTokenShells.Add(frozenToken);
                m_recordedFrozenTokens.Add(frozenToken);
                m_tokenStates[index] = TokenState.FROZEN;
                if (!m_recordedItems.Contains(TurnType.FREEZE))
                {
                    m_recordedItems.Enqueue(TurnType.FREEZE);
                }
                if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
                {
                    DataManager.Instance.ModifyPlayerDataFunds(-1, DataManager.DataType.FREEZE);
                }
                m_unfreezeTokenTargetAmount++;
                m_frozenIndices.Add(index);
                m_puzzleController.OnFreezeComputed(m_frozenIndices);
            }
            else
            {
                m_puzzleController.EnableControls();
            }
        }
        else
        {
            m_puzzleController.EnableControls();
        }
    }

    /// <summary>
    /// Two-tap swap, and both taps must be on flippable tokens. The first tap stores the origin. A
    /// second tap on the same index cancels the teleport, but only after the tutorial. A tap on
    /// another index swaps the two states: origin 3 SOLVED with destination 7 UNSOLVED leaves 3
    /// UNSOLVED and 7 SOLVED.
    /// </summary>
    private void Teleport(int index)
    {
        if (!m_teleportOrigin.Active)
        {
            if (this.CheckFlippability(index))
            {
                if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted || IsCorrectTutorialAction(TutorialCategory.TELEPORT, index))
                {
                    m_teleportOrigin.Active = true;
                    m_teleportOrigin.Index = index;
                    m_teleportOrigin.State = m_tokenStates[index];
                    m_puzzleController.OnTeleportOriginComputed(index);
                }
                else
                {
                    m_puzzleController.EnableControls();
                }
            }
            else
            {
                m_puzzleController.EnableControls();
            }
        }
        else
        {
            if (this.CheckFlippability(index))
            {
                if (m_teleportOrigin.Index == index) // deselection
                {
                    if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
                    {
                        m_teleportOrigin.Active = false;
                        m_puzzleController.OnTeleportDeselectComputed(index);
                    }
                    else
                    {
                        m_puzzleController.EnableControls();
                    }
                }
                else if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted || IsCorrectTutorialAction(TutorialCategory.TELEPORT, index))
                {
                    // Pre-swap states are captured before the assignments below overwrite them,
                    // since CheckRewindState restores from these.
                    m_recordedTeleportOrigin.Index = m_teleportOrigin.Index;
                    m_recordedTeleportOrigin.State = m_teleportOrigin.State;
                    m_recordedTeleportDestination.Index = index;
                    m_recordedTeleportDestination.State = m_tokenStates[index];
                    m_tokenStates[m_teleportOrigin.Index] = m_tokenStates[index];
                    m_tokenStates[index] = m_teleportOrigin.State;
                    m_teleportOrigin.Active = false;
                    if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
                    {
                        DataManager.Instance.ModifyPlayerDataFunds(-1, DataManager.DataType.TELEPORT);
                    }
                    m_recordedItems.Enqueue(TurnType.TELEPORT);
                    m_puzzleController.OnTeleportComputed(m_teleportOrigin.Index, index, m_tokenStates[m_teleportOrigin.Index], m_tokenStates[index]);
                }
                else
                {
                    m_puzzleController.EnableControls();
                }
            }
            else
            {
                m_puzzleController.EnableControls();
            }
        }
    }

    /// <summary>
    /// Inverts just the tapped flippable token, with no neighbours and no turn counted. It is
    /// queued for undo, and charged only after the tutorial.
    /// </summary>
    private void LightningFlip(int index)
    {
        if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted || IsCorrectTutorialAction(TutorialCategory.LIGHTNING, index))
        {
            if (this.CheckFlippability(index))
            {
                this.InvertStateAt(index);
                m_recordedLightningIndex = index;
                m_recordedItems.Enqueue(TurnType.LIGHTNING);
                if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
                {
                    DataManager.Instance.ModifyPlayerDataFunds(-1, DataManager.DataType.LIGHTNING);
                }
                m_puzzleController.OnLightningFlipComputed(index);
            }
            else
            {
                m_puzzleController.EnableControls();
            }
        }
        else
        {
            m_puzzleController.EnableControls();
        }
    }

    /// <summary>
    /// Restores the first shell whose index matches and removes it; an index that is not frozen
    /// changes nothing.
    /// </summary>
    private void UnfreezeAt(int index)
    {
        int n = m_frozenTokenShells.Count;
        for (int i = 0; i < n; ++i)
        {
            if (m_frozenTokenShells[i].Index == index)
            {
                m_tokenStates[index] = m_frozenTokenShells[i].State;
                m_frozenTokenShells.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Thread entry point; it hands SolveUtil the live state list and the board size.
    /// </summary>
    private void ComputeMinimumSolution()
    {
        SolveUtil.ComputeMinimumSolution(m_solveThread, m_tokenStates, m_cols, m_rows, true, false);
    }

    private void ComputeSolvability()
    {
        SolveUtil.ComputeSolvability(m_tokenStates, m_cols, m_rows);
    }

    /// <summary>
    /// The controller gets the indices before they are cleared, so it knows which highlights to
    /// remove.
    /// </summary>
    private void ClearHints()
    {
        m_puzzleController.OnHintClearanceComputed(m_hintIndices);
        m_hintIndices.Clear();
    }

    /// <summary>
    /// The level is won when no UNSOLVED token remains; frozen and other states do not block a win.
    /// After the tutorial, a win credits one completion and the stars to the current difficulty,
    /// then saves, logs and reports it. Game over triggers only when the turn count equals
    /// m_gameOverLimit. In the tutorial a win ends the current category.
    /// </summary>
    private void CheckLevelCondition()
    {
        m_gameWon = true;
        for (int i = 0, n = m_cols * m_rows; i < n; i++)
        {
            if (m_tokenStates[i] == TokenState.UNSOLVED)
            {
                m_gameWon = false;
                break;
            }
        }

        if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
        {
            if (m_gameWon)
            {
                switch (m_difficulty)
                {
                    case Difficulty.NOVICE:
                        DataManager.Instance.PlayerData.puzzleCompletedNovice++;
                        DataManager.Instance.PlayerData.starsNovice += m_starsCollected;
                        break;
                    case Difficulty.EXPERT:
                        DataManager.Instance.PlayerData.puzzleCompletedExpert++;
                        DataManager.Instance.PlayerData.starsExpert += m_starsCollected;
                        break;
                    case Difficulty.MASTER:
                        DataManager.Instance.PlayerData.puzzleCompletedMaster++;
                        DataManager.Instance.PlayerData.starsMaster += m_starsCollected;
                        break;
                    case Difficulty.LEGEND:
                        DataManager.Instance.PlayerData.puzzleCompletedLegend++;
                        DataManager.Instance.PlayerData.starsLegend += m_starsCollected;
                        break;
                    case Difficulty.DIVINITY:
                        DataManager.Instance.PlayerData.puzzleCompletedDivinity++;
                        DataManager.Instance.PlayerData.starsDivinity += m_starsCollected;
                        break;
                }
                DataManager.Instance.SavePlayerData();
                if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
                {
                    Answers.LogLevelEnd(m_difficulty.ToString(), m_starsCollected);
                }
                m_puzzleController.OnGameWon();
            }
            else if (m_currentTurn == m_gameOverLimit)
            {
                m_puzzleController.OnGameOver();
            }
        }
        else
        {
            if (m_gameWon)
            {
                m_puzzleController.FinishTutorialCategory(false);
            }
        }
    }

    /// <summary>
    /// At most one star is lost per call, with the highest limit checked first. With limits 6/8/10,
    /// reaching turn 7 crosses three-star and leaves 2 stars. If the turn count jumped from 6 to 9
    /// between calls, this call would take only the three-star loss and the next call the two-star
    /// one.
    /// </summary>
    private void CheckStarLimits()
    {
        StarLimitType type = StarLimitType.NONE;

        if (m_currentTurn > m_threeStarLimit && !m_threeStarLimitExceeded)
        {
            m_threeStarLimitExceeded = true;
            type = StarLimitType.THREE;
        }
        else if (m_currentTurn > m_twoStarLimit && !m_twoStarLimitExceeded)
        {
            m_twoStarLimitExceeded = true;
            type = StarLimitType.TWO;
        }
        else if (m_currentTurn > m_oneStarLimit && !m_oneStarLimitExceeded)
        {
            m_oneStarLimitExceeded = true;
            type = StarLimitType.ONE;
        }

        if (type != StarLimitType.NONE)
        {
            m_starsCollected--;
            m_puzzleController.OnStarLimitExceedanceComputed(type);
        }
    }

    /// <summary>
    /// Picks a random token count in the difficulty's range, derives the target move count, asks
    /// the generator for a board shape, and sets how many flippable tokens to place. Flippables are
    /// total - (total - steps) / 2, truncated: a 6x6 board with 9 steps gives 36 - 13.5, so 22. The
    /// skill rating becomes the cell count of the generated board.
    /// </summary>
    private void CreateLevelAttributes(Difficulty difficulty)
    {
        int tokenCount = 0;
        switch (difficulty)
        {
            case Difficulty.NOVICE:
                tokenCount = RandomNumber.Between(GameConstants.LEVEL_MIN_TOKENS_NOVICE, GameConstants.LEVEL_MAX_TOKENS_NOVICE);
                m_desiredRequiredSteps = (int)(tokenCount / 4f);
                break;
            case Difficulty.EXPERT:
                tokenCount = RandomNumber.Between(GameConstants.LEVEL_MIN_TOKENS_EXPERT, GameConstants.LEVEL_MAX_TOKENS_EXPERT);
                m_desiredRequiredSteps = (int)(tokenCount / 4f);
                break;
            case Difficulty.MASTER:
                tokenCount = RandomNumber.Between(GameConstants.LEVEL_MIN_TOKENS_MASTER, GameConstants.LEVEL_MAX_TOKENS_MASTER);
                m_desiredRequiredSteps = (int)(tokenCount / 4f);
                break;
            case Difficulty.LEGEND:
                tokenCount = RandomNumber.Between(GameConstants.LEVEL_MIN_TOKENS_LEGEND, GameConstants.LEVEL_MAX_TOKENS_LEGEND);
                // Random between tiles/4 and tiles/3; for example, 36 tiles gives 9 to 12.
                m_desiredRequiredSteps = RandomNumber.Between((int)(tokenCount / 4f), (int)(tokenCount / 3f));
                break;
            case Difficulty.DIVINITY:
                tokenCount = RandomNumber.Between(GameConstants.LEVEL_MIN_TOKENS_DIVINITY, GameConstants.LEVEL_MAX_TOKENS_DIVINITY);
                // For example, 40 tokens gives a value between 10 and 16.
                m_desiredRequiredSteps = RandomNumber.Between((int)(tokenCount / 4f), (int)(tokenCount / 2.5f));
                break;
        }

        Vector2 boardSize = LevelGeneratorUtil.GenerateLevelSize(tokenCount, false);
        m_cols = (int)boardSize.x;
        m_rows = (int)boardSize.y;
        m_desiredFlippables = (int)((m_cols * m_rows) - ((m_cols * m_rows - m_desiredRequiredSteps) / 2f));

        DataManager.Instance.PlayerData.skillRating = (m_cols * m_rows);
    }

    /// <summary>
    /// Each step up is two turns more lenient; 9 required steps gives limits 9, 11, 13 and 15.
    /// </summary>
    private void CreateAndSetRules()
    {
        m_threeStarLimit = m_desiredRequiredSteps;
        m_twoStarLimit = m_threeStarLimit + 2;
        m_oneStarLimit = m_twoStarLimit + 2;
        m_gameOverLimit = m_oneStarLimit + 2;
    }

    /// <summary>
    /// Fills neighbourList with the orthogonal neighbours of index in the order left, up a row,
    /// right, down a row. Row-edge checks use the column remainder: on a 4x3 board, index 4 is in
    /// the first column, so it gets 0, 5 and 8 but not 3.
    /// </summary>
    private void ComputeNeighbours(int index, List<int> neighbourList)
    {
        neighbourList.Clear();

        if (index - 1 >= 0 && index % (m_cols) != 0)
        {
            neighbourList.Add(index - 1);
        }

        if (index - m_cols >= 0)
        {
            neighbourList.Add(index - m_cols);
        }

        if (index + 1 < (m_rows * m_cols) && index % m_cols != m_cols - 1)
        {
            neighbourList.Add(index + 1);
        }

        if (index + m_cols < m_rows * m_cols)
        {
            neighbourList.Add(index + m_cols);
        }
    }

    /// <summary>
    /// Swaps only SOLVED and UNSOLVED; any other state is left as is, so applying it twice always
    /// restores the state.
    /// </summary>
    private void InvertStateAt(int index)
    {
        if (m_tokenStates != null)
        {
            if (m_tokenStates[index] == TokenState.SOLVED)
            {
                m_tokenStates[index] = TokenState.UNSOLVED;
            }
            else if (m_tokenStates[index] == TokenState.UNSOLVED)
            {
                m_tokenStates[index] = TokenState.SOLVED;
            }
        }
    }

    private bool IsTokenMarkedByHint(int index)
    {        
        return m_hintIndices.Contains(index);
    }

    /// <summary>
    /// Only SOLVED and UNSOLVED tokens may be flipped, frozen, teleported or struck by lightning.
    /// </summary>
    private bool CheckFlippability(int index)
    {
        return (m_tokenStates[index] == TokenState.SOLVED || m_tokenStates[index] == TokenState.UNSOLVED);
    }

    /// <summary>
    /// Moves to the next entry in m_tutorialSteps and caches that step for the item and action
    /// checks.
    /// </summary>
    public void NavigateTutorial(bool finishCategory)
    {
        m_currentTutorialStepIndex++;
        m_currentTutorialStep = m_tutorialSteps[m_currentTutorialStepIndex];
    }

    /// <summary>
    /// Prepares the current tutorial step. The first three steps and each INITIAL step switch to a
    /// new tutorial level, save progress and rebuild the board. The other steps keep the cached
    /// level and only point at a target index; SELECT_ITEM steps leave the pointer at int.MinValue.
    /// Only level-switching steps are saved, so a restart resumes at the start of that level.
    /// </summary>
    public void ComputeTutorial(Transform tokenParentTransform)
    {
        bool isDifferentLevel = false;
        int pointerIndex = int.MinValue;
        m_tutorialArrowIndices.Clear();

        if (!m_tutorialsLoaded)
        {
            this.LoadTutorials();
        }

        // fetch initial tutorial step if coming from a fresh start
        if (m_currentTutorialStepIndex == int.MinValue)
        {
            m_currentTutorialStepIndex = DataManager.Instance.PlayerData.tutorialPuzzleStep;
        }

        switch (m_tutorialSteps[m_currentTutorialStepIndex])
        {
            case TutorialStep.DEFAULT_TURN:
                m_tutorialLevelCache = m_tutorialLevelDefaultTurn;
                isDifferentLevel = true;
                break;
            case TutorialStep.STAR_COUNTER:
                m_tutorialLevelCache = m_tutorialLevelStarCounter;
                isDifferentLevel = true;
                break;
            case TutorialStep.TURN_COUNTER:
                m_tutorialLevelCache = m_tutorialLevelTurnCounter;
                isDifferentLevel = true;
                break;
            case TutorialStep.FREEZE_INITIAL:
                m_tutorialLevelCache = m_tutorialLevelFreeze;
                isDifferentLevel = true;
                break;
            case TutorialStep.FREEZE_SELECT_ITEM:
                isDifferentLevel = false;
                break;
            case TutorialStep.FREEZE_FIRST_TARGET:
                isDifferentLevel = false;
                pointerIndex = m_tutorialLevelCache.freezeTargetIndexFirst;
                break;
            case TutorialStep.FREEZE_FIRST_TURN:
                isDifferentLevel = false;
                pointerIndex = m_tutorialLevelCache.freezeTurnIndexFirst;
                break;
            case TutorialStep.FREEZE_SECOND_TARGET:
                isDifferentLevel = false;
                pointerIndex = m_tutorialLevelCache.freezeTargetIndexSecond;
                break;
            case TutorialStep.FREEZE_THIRD_TARGET:
                isDifferentLevel = false;
                pointerIndex = m_tutorialLevelCache.freezeTargetIndexThird;
                break;
            case TutorialStep.FREEZE_SECOND_TURN:
                isDifferentLevel = false;
                pointerIndex = m_tutorialLevelCache.freezeTurnIndexSecond;
                break;
            case TutorialStep.TELEPORT_INITIAL:
                m_tutorialLevelCache = m_tutorialLevelTeleport;
                isDifferentLevel = true;
                break;
            case TutorialStep.TELEPORT_SELECT_ORIGIN:
                isDifferentLevel = false;
                pointerIndex = m_tutorialLevelCache.teleportOriginIndex;
                break;
            case TutorialStep.TELEPORT_SELECT_TARGET:
                isDifferentLevel = false;
                pointerIndex = m_tutorialLevelCache.teleportTargetIndex;
                break;
            case TutorialStep.TELEPORT_TURN:
                isDifferentLevel = false;
                pointerIndex = m_tutorialLevelCache.teleportTurnIndex;
                break;
            case TutorialStep.LIGHTNING_INITIAL:
                m_tutorialLevelCache = m_tutorialLevelLightning;
                isDifferentLevel = true;
                break;
            case TutorialStep.LIGHTNING_TARGET_1:
                isDifferentLevel = false;
                pointerIndex = m_tutorialLevelCache.lightningTargetIndex1;
                break;
            case TutorialStep.LIGHTNING_TARGET_2:
                isDifferentLevel = false;
                pointerIndex = m_tutorialLevelCache.lightningTargetIndex2;
                break;
        }

        for (int i = 0, n = m_tutorialLevelCache.arrowTargetIndices.Count; i < n; ++i)
        {
            m_tutorialArrowIndices.Add(m_tutorialLevelCache.arrowTargetIndices[i]);
        }

        // The first three steps use the arrow count as the move target, so 3 arrows give limits 3,
        // 5, 7 and 9; the later steps use a fixed target of 2.
        if (m_tutorialSteps[m_currentTutorialStepIndex] <= TutorialStep.TURN_COUNTER)
        {
            m_desiredRequiredSteps = m_tutorialArrowIndices.Count;
        }
        else
        {
            m_desiredRequiredSteps = 2;
        }
        this.CreateAndSetRules();
        m_puzzleController.TransmitStarLimits(m_threeStarLimit, m_twoStarLimit, m_oneStarLimit, m_gameOverLimit);

        if (isDifferentLevel)
        {
            DataManager.Instance.PlayerData.tutorialPuzzleStep = m_currentTutorialStepIndex;
            DataManager.Instance.SavePlayerData();
            // The live states are loaded from the tutorial level before the builder creates the
            // matching playfield.
            m_tokenStates.Clear();
            for (int i = 0, n = m_tutorialLevelCache.tokens.Count; i < n; ++i)
            {
                m_tokenStates.Add(m_tutorialLevelCache.tokens[i]);
            }
            m_levelBuilder.CreateTutorialPlayfield(m_tutorialSteps[m_currentTutorialStepIndex], tokenParentTransform, m_tutorialLevelCache);
        }
        else
        {
            m_puzzleController.ShowTutorialStep(m_tutorialSteps[m_currentTutorialStepIndex], pointerIndex);
        }
    }

    /// <summary>
    /// The tutorial passes its own board size, while normal levels keep the size from
    /// CreateLevelAttributes. The originals keep the built states, but the live board starts with
    /// every flippable token SOLVED and is shown that way. Reset later restores the built states.
    /// </summary>
    public void OnLevelBuildComplete(List<Token> tokens, bool tutorial = false, int cols = 0, int rows = 0)
    {
        if (tutorial)
        {
            m_cols = cols;
            m_rows = rows;
        }

        m_originalTokenStates.Clear();
        m_tokenStates.Clear();

        for (int i = 0, n = tokens.Count; i < n; ++i)
        {
            m_originalTokenStates.Add(tokens[i].state);
            m_tokenStates.Add(tokens[i].state);
            if (tokens[i].state == TokenState.SOLVED || tokens[i].state == TokenState.UNSOLVED)
            {
                m_tokenStates[i] = TokenState.SOLVED;
                tokens[i].ShowState(TokenState.SOLVED);
            }
        }

        // After the tutorial the controller receives the NONE step and no arrow indices.
        TutorialStep step = DataManager.Instance.PlayerData.tutorialPuzzleCompleted ? TutorialStep.NONE : m_tutorialSteps[m_currentTutorialStepIndex];
        m_puzzleController.OnLevelBuildComplete(tokens, DataManager.Instance.PlayerData.freezeItems, DataManager.Instance.PlayerData.teleportItems, DataManager.Instance.PlayerData.lightningItems, tutorial, step, tutorial ? m_tutorialLevelCache.arrowTargetIndices : null);
    }

    /// <summary>
    /// Loads the tutorial levels and builds the fixed list of 22 steps. FREEZE_SELECT_ITEM and
    /// LIGHTNING_SELECT_ITEM appear more than once, so list positions, not step values, identify
    /// progress. PlayerData.tutorialPuzzleStep stores those positions, so reordering the list would
    /// change what saved progress points to.
    /// </summary>
    private void LoadTutorials()
    {
        m_tutorialLevelDefaultTurn = Resources.Load<TutorialLevel>(GameConstants.TUTORIAL_LEVEL_PATH_DEFAULT_TURN);
        m_tutorialLevelStarCounter = Resources.Load<TutorialLevel>(GameConstants.TUTORIAL_LEVEL_PATH_STAR_COUNTER);
        m_tutorialLevelTurnCounter = Resources.Load<TutorialLevel>(GameConstants.TUTORIAL_LEVEL_PATH_TURN_COUNTER);
        m_tutorialLevelFreeze = Resources.Load<TutorialLevel>(GameConstants.TUTORIAL_LEVEL_PATH_FREEZE);
        m_tutorialLevelTeleport = Resources.Load<TutorialLevel>(GameConstants.TUTORIAL_LEVEL_PATH_TELEPORT);
        m_tutorialLevelLightning = Resources.Load<TutorialLevel>(GameConstants.TUTORIAL_LEVEL_PATH_LIGHTNING);

        m_tutorialSteps.Clear();
        m_tutorialSteps.Add(TutorialStep.DEFAULT_TURN);
        m_tutorialSteps.Add(TutorialStep.STAR_COUNTER);
        m_tutorialSteps.Add(TutorialStep.TURN_COUNTER);
        // freeze
        m_tutorialSteps.Add(TutorialStep.FREEZE_INITIAL);
        m_tutorialSteps.Add(TutorialStep.FREEZE_SELECT_ITEM);
        m_tutorialSteps.Add(TutorialStep.FREEZE_FIRST_TARGET);
        m_tutorialSteps.Add(TutorialStep.FREEZE_FIRST_TURN);
        m_tutorialSteps.Add(TutorialStep.FREEZE_SELECT_ITEM); // second freeze turn doesn't get a new step index ... ugly. We're applying two separate steps for the freezes, because we don't switch levels to create two separate spawns of frozen tokens, which do not extend again. Ugly.
        m_tutorialSteps.Add(TutorialStep.FREEZE_SECOND_TARGET);
        m_tutorialSteps.Add(TutorialStep.FREEZE_SELECT_ITEM); // ugly, see above. we start a new tutorial set of steps at this point, because the actions get very different
        m_tutorialSteps.Add(TutorialStep.FREEZE_THIRD_TARGET);
        m_tutorialSteps.Add(TutorialStep.FREEZE_SECOND_TURN);
        // teleport
        m_tutorialSteps.Add(TutorialStep.TELEPORT_INITIAL);
        m_tutorialSteps.Add(TutorialStep.TELEPORT_SELECT_ITEM);
        m_tutorialSteps.Add(TutorialStep.TELEPORT_SELECT_ORIGIN);
        m_tutorialSteps.Add(TutorialStep.TELEPORT_SELECT_TARGET);
        m_tutorialSteps.Add(TutorialStep.TELEPORT_TURN);
        // lightning
        m_tutorialSteps.Add(TutorialStep.LIGHTNING_INITIAL);
        m_tutorialSteps.Add(TutorialStep.LIGHTNING_SELECT_ITEM);
        m_tutorialSteps.Add(TutorialStep.LIGHTNING_TARGET_1);
        m_tutorialSteps.Add(TutorialStep.LIGHTNING_SELECT_ITEM);
        m_tutorialSteps.Add(TutorialStep.LIGHTNING_TARGET_2);

        m_tutorialsLoaded = true;
    }

    /// <summary>
    /// A tap is correct only when the current step expects this action kind and the index equals
    /// the level's target for that step; default taps on the first three steps instead need an
    /// arrowed index. Checking a correct teleport target also removes that token's highlight.
    /// Unknown categories return false.
    /// </summary>
    private bool IsCorrectTutorialAction(TutorialCategory category, int index)
    {
        bool result;
        TutorialStep currentStep = m_tutorialSteps[m_currentTutorialStepIndex];
        switch (category)
        {
            case TutorialCategory.DEFAUL_TURN:
                bool defaultPresentation = m_tutorialArrowIndices.Contains(index) && (currentStep == TutorialStep.DEFAULT_TURN || currentStep == TutorialStep.STAR_COUNTER || currentStep == TutorialStep.TURN_COUNTER);
                bool freezeFirstTurn = (currentStep == TutorialStep.FREEZE_FIRST_TURN) && index == m_tutorialLevelCache.freezeTurnIndexFirst;
                bool freezeSecondTurn = (currentStep == TutorialStep.FREEZE_SECOND_TURN) && index == m_tutorialLevelCache.freezeTurnIndexSecond;
                bool teleportTurn = (currentStep == TutorialStep.TELEPORT_TURN) && index == m_tutorialLevelCache.teleportTurnIndex;
                result = defaultPresentation || freezeFirstTurn || freezeSecondTurn || teleportTurn;
                break;
            case TutorialCategory.FREEZE:
                bool freezeFirstTarget = (currentStep == TutorialStep.FREEZE_FIRST_TARGET) && index == m_tutorialLevelCache.freezeTargetIndexFirst;
                bool freezeSecondTarget = (currentStep == TutorialStep.FREEZE_SECOND_TARGET) && index == m_tutorialLevelCache.freezeTargetIndexSecond;
                bool freezeThirdTarget = (currentStep == TutorialStep.FREEZE_THIRD_TARGET) && index == m_tutorialLevelCache.freezeTargetIndexThird;
                result = freezeFirstTarget || freezeSecondTarget || freezeThirdTarget;
                break;
            case TutorialCategory.TELEPORT:
                bool teleportOrigin = (currentStep == TutorialStep.TELEPORT_SELECT_ORIGIN) && index == m_tutorialLevelCache.teleportOriginIndex;
                bool teleportTarget = (currentStep == TutorialStep.TELEPORT_SELECT_TARGET) && index == m_tutorialLevelCache.teleportTargetIndex;
                result = teleportOrigin || teleportTarget;
                if (teleportTarget)
                {
                    m_puzzleController.RemoveTokenHighlight(index);
                }
                break;
            case TutorialCategory.LIGHTNING:
                bool lightningTarget1 = (currentStep == TutorialStep.LIGHTNING_TARGET_1) && index == m_tutorialLevelCache.lightningTargetIndex1;
                bool lightningTarget2 = (currentStep == TutorialStep.LIGHTNING_TARGET_2) && index == m_tutorialLevelCache.lightningTargetIndex2;
                result = lightningTarget1 || lightningTarget2;
                break;
            default:
                return false;
        }
        return result;
    }

    /// <summary>
    /// Only DEFAULT_ITEM_TURN_COMPLETED can finish a category, and only on FREEZE_SECOND_TURN,
    /// TELEPORT_SELECT_TARGET or LIGHTNING_TARGET_2. Finishing at LIGHTNING_TARGET_2 also marks the
    /// whole tutorial complete and saves it. Every other event just asks the controller for the
    /// next step.
    /// </summary>
    public void SendTutorialEvent(TutorialEvent tutorialEvent)
    {
        bool finishCategory = false;
        Debug.Log("KB: tutorialevent: " + tutorialEvent);
        if (tutorialEvent == TutorialEvent.DEFAULT_ITEM_TURN_COMPLETED)
        {
            finishCategory =
            m_tutorialSteps[m_currentTutorialStepIndex] == TutorialStep.FREEZE_SECOND_TURN ||
            m_tutorialSteps[m_currentTutorialStepIndex] == TutorialStep.LIGHTNING_TARGET_2 ||
            m_tutorialSteps[m_currentTutorialStepIndex] == TutorialStep.TELEPORT_SELECT_TARGET;
        }
        Debug.Log("KB: finishcategory: " + finishCategory);
        if (finishCategory)
        {
            bool tutorialFinished = m_tutorialSteps[m_currentTutorialStepIndex] == TutorialStep.LIGHTNING_TARGET_2;
            if (tutorialFinished)
            {
                DataManager.Instance.PlayerData.tutorialPuzzleCompleted = tutorialFinished;
                DataManager.Instance.SavePlayerData();
            }
            m_puzzleController.FinishTutorialCategory(tutorialFinished);
        }
        else
        {
            m_puzzleController.ComputeTutorialStep();
        }
    }
}
