using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class LevelGeneratorUtil
{
    /// <summary>
    /// Upper share of board cells that may be flippable.
    /// </summary>
    private const float MAX_FLIPPABLES_IN_PERCENT = 0.703125f;
    private const int MIN_FLIPPABLES = 2;
    private const int MIN_DESIRED_REQUIRED_STEPS = 1;
    private const int CHOSEN_BLOCK_MAX_FLIPPABLES = 5;
    private const int NEIGHBOUR_BLOCK_MAX_FLIPPABLES = 6;

    private bool m_satisfyingLevelLayoutCreated;
    private bool m_satisfyingSolutionFound;

    // Debug log enabler/disabler.
    private bool showDebugLogs = false;

    // Utility class for cohesiveness checks.
    private CohesionCheckUtil cohesionCheckUtil;
    private List<LevelGenerationToken> m_chosenTokens = new List<LevelGenerationToken>();
    private List<LevelGenerationToken> m_nominatedTokens = new List<LevelGenerationToken>();
    private List<LevelGenerationToken> m_agglomerationCenterTokens = new List<LevelGenerationToken>();
    private List<LevelGenerationToken> m_tokensMarkedForRemoval = new List<LevelGenerationToken>();
    private List<LevelGenerationToken> m_unremovableTokens = new List<LevelGenerationToken>();
    private List<LevelGenerationToken> m_tokensCheckedForRenomination = new List<LevelGenerationToken>();
    private List<LevelGenerationToken> m_tokens;
    private List<TokenState> m_tokenStates = new List<TokenState>();

    private int m_cols;
    private int m_rows;
    private int m_desiredFlippableCount;
    private int m_requiredSteps;
    private int m_agglomerationCenterCount = 0;
    private int m_removedTokenCount = 0;

    private List<int> m_clickedIndices = new List<int>();

    private ILevelGeneratorListener m_levelGeneratorListener;
    private Thread m_generateLevelThread;

    /// <summary>
    /// Gets the solution once the level has been fully generated.
    /// </summary>
    public byte[] solution { get; private set; }

    public LevelGeneratorUtil()
    {
        cohesionCheckUtil = new CohesionCheckUtil();
    }

    public void SetDebugOptions(bool showDebugLogs)
    {
        this.showDebugLogs = showDebugLogs;
    }

    /// <summary>
    /// Generates a 2D playfield where dimensions depend on
    /// the maximum number of blocks set.
    /// (It is NOT CONTAINING the blocker token at the end)
    /// </summary>
    /// <param name="maxTotalTokens">The maximum number of possible tokens.</param>
    public static Vector2 GenerateLevelSize(int maxTotalTokens, bool showDebug)
    {
        Vector2 result = Vector2.zero;

        if (maxTotalTokens > GameConstants.MAX_COLS)
        {
            // Pick the minimum number of columns.
            int minCols = (int)((maxTotalTokens / 8f) + 1f);
            minCols = Mathf.Clamp(minCols, GameConstants.MIN_COLS, GameConstants.MAX_COLS);

            // Pick the minimum playfield size.
            int minPlayfieldSize = maxTotalTokens - (2 * minCols);

            // Pick the maximum playfield size.
            int maxPlayfieldSize = maxTotalTokens + minCols;
            maxPlayfieldSize = Mathf.Clamp(maxPlayfieldSize, 2, 64);

            if (showDebug)
            {
                Debug.Log("KB: minplayfieldsize: " + minPlayfieldSize + " | maxplayfieldsize: " + maxPlayfieldSize + " | mincols: " + minCols);
            }

            // Compute the maximum columns.
            int maxCols = 0;
            // Largest column count whose product with minCols still fits the maximum size; example
            // 3 * 7 = 21 <= 23, so maxCols is 7.
            while ((minCols * (maxCols + 1)) <= maxPlayfieldSize)
            {
                maxCols++;
            }

            // Pick the number of columns.
            int cols = RandomNumber.Between(minCols, maxCols);
            if (showDebug) Debug.Log("KB: mincols: " + minCols + " | maxcols: " + maxCols + " | chosen cols: " + cols);

            // Compute the maximum number of rows.
            int maxRows = 0;
            // Largest row count that keeps rows * cols within the maximum size; example with 4
            // columns, 5 * 4 = 20 <= 23.
            while ((maxRows + 1) * cols <= maxPlayfieldSize)
            {
                maxRows++;
            }

            // Compute the minimum number of rows.
            int minRows = 0;
            // Smallest row count reaching the minimum size, then clamped to at least 2 and at most
            // maxRows.
            while (cols * minRows < minPlayfieldSize)
            {
                minRows++;
            }
            minRows = Mathf.Clamp(minRows, GameConstants.MIN_ROWS, maxRows);

            // Pick the number of rows.
            int rows = RandomNumber.Between(minRows, maxRows);
            if (showDebug) Debug.Log("KB: minrows: " + minRows + " | maxrows: " + maxRows + " | chosen rows: " + rows);

            result.x = cols;
            result.y = rows;

            // Half the time the board is transposed so wide and tall layouts are equally likely.
            if (RandomNumber.Between(1, 2) == 1)
            {
                result.x = rows;
                result.y = cols;
                if (showDebug) Debug.Log("KB: puzzle rotated!");
            }

            return result;
        }
        else
        {
            Debug.LogWarning("MaxTotalTokens has to be greater than GameConstansts.MAX_COLS to reach a minimum of tokens!");
        }
        // Callers get a zero size for 8 or fewer tokens and must handle it.
        return Vector2.zero;
    }

    /// <summary>
    /// Starts the random level generation on a different thread.
    /// </summary>
    /// <param name="tokens">A collection of all possible tokens.</param>
    /// <param name="cols">The number of columns of the playfield.</param>
    /// <param name="rows">The number of rows of the playfield.</param>
    /// <param name="desiredFlippableCount">The number of flippable tokens the playfield should have after generation.</param>
    /// <param name="desiredRequiredSteps">The number of required steps for solving the playfield.</param>
    public void GenerateRandomLevel(List<LevelGenerationToken> tokens, int cols, int rows, int desiredFlippableCount, int desiredRequiredSteps)
    {
        m_tokens = tokens;
        m_cols = cols;
        m_rows = rows;
        m_desiredFlippableCount = desiredFlippableCount;
        m_requiredSteps = desiredRequiredSteps;

        // A second call while a thread is still running only overwrites the fields the running
        // thread reads; no new thread is started.
        if (m_generateLevelThread == null || !m_generateLevelThread.IsAlive)
        {
            m_generateLevelThread = new Thread(GenerateLevel);
            m_generateLevelThread.Start();
        }
    }

    public void SetLevelGeneratorListener(ILevelGeneratorListener listener)
    {
        m_levelGeneratorListener = listener;
    }

    private void GenerateLevel()
    {
        m_satisfyingLevelLayoutCreated = false;
        m_satisfyingSolutionFound      = false;
        m_clickedIndices.Clear();

        // Both flags must be true to stop; a layout that cannot be rebalanced skips the solve step
        // and the loop regenerates from scratch.
        while (!m_satisfyingLevelLayoutCreated || !m_satisfyingSolutionFound)
        {
            GenerateLevelLayout();
            if (m_satisfyingLevelLayoutCreated)
            {
                for (int i = 0; i < m_chosenTokens.Count; ++i)
                {
                    m_chosenTokens[i].SetTokenState(TokenState.SOLVED);
                }

                // Scrambling flips the first m_requiredSteps chosen tokens, shuffled, from the
                // solved state, so the board is at most that many moves away; requires
                // m_requiredSteps <= m_chosenTokens.Count or indexing throws.
                m_chosenTokens.Shuffle();
                for (int i = 0; i < m_requiredSteps; ++i)
                {
                    m_chosenTokens[i].SilentFlip();
                    // Recorded indices accumulate across every retry because the list is only
                    // cleared once before the loop.
                    m_clickedIndices.Add(m_tokens.IndexOf(m_chosenTokens[i]));
                }

                m_tokenStates.Clear();
                for (int i = 0; i < m_cols * m_rows; ++i)
                {
                    m_tokenStates.Add(m_tokens[i].GetTokenState());
                }

                int minMoves = SolveUtil.ComputeMinimumSolution(null, m_tokenStates, m_cols, m_rows, false, false);
                // The scramble may be solvable in fewer moves than were applied, so the whole
                // layout is rebuilt until the shortest solution equals the requested count
                // exactly; this loop has no attempt limit.
                m_satisfyingSolutionFound = minMoves == m_requiredSteps;
            }
        }

        // Read after the loop so it belongs to the last solve, which is the one that matched the
        // requested step count.
        solution = SolveUtil.GetSolution();

        if (m_levelGeneratorListener != null)
        {
            // Called on the generator thread, not the Unity main thread, so the listener must not
            // touch Unity objects directly.
            m_levelGeneratorListener.OnLevelGenerationPrepared(m_tokens);
        }
        else
        {
            Debug.LogWarning("There is no listener attached to the level generator (forgot to register?)");
        }
    }

    public void JoinThread()
    {
        // Blocks the caller until generation finishes; throws if GenerateRandomLevel was never
        // called, and the listener must be set.
        m_generateLevelThread.Join();
        m_levelGeneratorListener.OnLevelGenerationComplete();
    }

    private void GenerateLevelLayout()
    {
        Reset();
        Randomize();
        CheckForAgglomerationCenters();
        TryToRemoveAgglomerationCenters();
        TryToRemoveProblematicTokens();
        TryToBalanceOutPlayField();
    }

    private void Reset()
    {
        m_nominatedTokens.Clear();
        m_chosenTokens.Clear();
        m_agglomerationCenterTokens.Clear();
        m_tokensMarkedForRemoval.Clear();
        m_agglomerationCenterCount = 0;
        m_unremovableTokens.Clear();
        m_removedTokenCount = 0;

        // Reset all tokens.
        for (int i = 0; i < m_tokens.Count; ++i)
        {
            m_tokens[i].Reset();
        }
    }

    private void Randomize()
    {
        // This computes the token-neighbourhoods, once. This is important since the chain will be ad hoc.
        ComputeAllNeighbours();

        // We add the first token to the chain.
        AddStartPoint();

        // We add the amount of tokens the user desires.
        // Make sure the user desires at least 1 flippable token because the startpoint token will always be added.
        if (m_desiredFlippableCount > 0)
        {
            // The start token already counts as one flippable token, hence one less.
            AddCohesiveTokens(m_desiredFlippableCount - 1);
        }
        else
        {
            Debug.Log("KB: Desired token amount cannot be 0!");
        }
    }

    private void AddStartPoint()
    {
        // On even sizes the same flag picks one of the two middle cells for both axes, so the
        // start is one of two diagonal centre cells, never the other two.
        bool startBottomRight = (RandomNumber.Between(1, 2) % 2) == 0;
        int xTile = 0;
        int yTile = 0;

        if ((m_cols % 2) == 0)
        {
            if (startBottomRight)
            {
                xTile = m_cols / 2;
            }
            else
            {
                xTile = m_cols / 2 - 1;
            }
        }
        else
        {
            xTile = m_cols / 2;
        }

        if ((m_rows % 2) == 0)
        {
            if (startBottomRight)
            {
                yTile = m_rows / 2;
            }
            else
            {
                yTile = m_rows / 2 - 1;
            }
        }
        else
        {
            yTile = m_rows / 2;
        }

        // Determine the index of the middle token.
        int middleIndex = yTile * m_cols + xTile;

        // Check that the middle token hasn't been chosen.
        if (!m_chosenTokens.Contains(m_tokens[middleIndex]))
        {
            // Nominate & Choose it.
            m_tokens[middleIndex].Nominate();
            m_tokens[middleIndex].Choose();

            // Add it to the bunch.
            m_chosenTokens.Add(m_tokens[middleIndex]);

            // Nominate all neighbours of the token (if not nominated yet).
            for (int i = 0; i < m_tokens[middleIndex].neighbourhoodSmall.Count; ++i)
            {
                bool hasBeenNominatedJustNow = m_tokens[middleIndex].neighbourhoodSmall[i].Nominate();
                if (hasBeenNominatedJustNow && !m_nominatedTokens.Contains(m_tokens[middleIndex].neighbourhoodSmall[i]))
                {
                    // Put each neighbour of the middle token into the ready tokens list.
                    m_nominatedTokens.Add(m_tokens[middleIndex].neighbourhoodSmall[i]);
                }
            }
        }
    }

    private void AddCohesiveTokens(int tokenAmount)
    {
        // We have to chose 'tokenAmount' items from the nominated tokens.
        if ((m_cols * m_rows) >= tokenAmount)
        {
            int count = 0;
            while (count < tokenAmount)
            {
                // Chose a nominated token of the ready list [nominated tokens].
                int chosenIndex = RandomNumber.Between(0, m_nominatedTokens.Count - 1);

                // Try to choose it.
                bool hasBeenChosen = m_nominatedTokens[chosenIndex].Choose();

                // Check if it has been chosen.
                if (hasBeenChosen)
                {
                    LevelGenerationToken currentToken = m_nominatedTokens[chosenIndex];

                    // Add it to the chosen list.
                    if (!m_chosenTokens.Contains(currentToken))
                    {
                        m_chosenTokens.Add(currentToken);
                    }

                    // Remove it from the nominated list.
                    if (m_nominatedTokens.Contains(currentToken))
                    {
                        m_nominatedTokens.Remove(currentToken);
                    }

                    // Nominate all neighbours of the token (if not nominated yet).
                    for (int i = 0; i < currentToken.neighbourhoodSmall.Count; ++i)
                    {
                        bool hasBeenNominatedJustNow = currentToken.neighbourhoodSmall[i].Nominate();
                        if (hasBeenNominatedJustNow && !m_nominatedTokens.Contains(currentToken.neighbourhoodSmall[i]))
                        {
                            // Put each just nominated token into the ready tokens list.
                            m_nominatedTokens.Add(currentToken.neighbourhoodSmall[i]);
                        }
                    }

                    // We only increase the counter when a new token has been succesfully created.
                    count++;
                }
            }
        }
        else
        {
            Debug.LogWarning("The amount of desired tokens must be less or equal to the amount of (nominated tokens + start token)!");
        }
    }

    private void CheckForAgglomerationCenters()
    {
        m_tokensMarkedForRemoval.Clear();

        for (int i = 0; i < m_tokens.Count; ++i)
        {
            // A flippable token with all four direct neighbours flippable is treated as a dense
            // cluster centre.
            if (m_tokens[i].IsFlippable() && m_tokens[i].GetFlippableNeighbourCount(LevelGenerationToken.Neighbourhood.SMALL) == 4)
            {
                // This token has to be removed!
                m_tokensMarkedForRemoval.Add(m_tokens[i]);
                m_agglomerationCenterCount++;
            }
        }

        if (m_agglomerationCenterCount == 0 && showDebugLogs)
        {
            Debug.Log("KB: No agglomeration found!");
        }
    }

    private void TryToRemoveAgglomerationCenters()
    {
        while (m_tokensMarkedForRemoval.Count > 0)
        {
            // If a marked token is already ineligible it is never removed from the list, so this
            // loop would not end.
            if (m_tokensMarkedForRemoval[0].eligibleForCohesionCheck)
            {
                // Current check has been performed.
                m_tokensMarkedForRemoval[0].eligibleForCohesionCheck = false;

                // Remove it.
                m_tokensMarkedForRemoval[0].CreateBlock();
                m_chosenTokens.Remove(m_tokensMarkedForRemoval[0]);

                // Compute the number of cohesive bonds now.
                int cohesiveBondsAfterRemoval = cohesionCheckUtil.ComputeCohesiveBonds(m_chosenTokens[0]);

                // Check if we lost bonds.
                if (cohesiveBondsAfterRemoval == m_chosenTokens.Count)
                {
                    if (showDebugLogs) Debug.Log("KB: Level is cohesive, removing agglomeration center: " + m_tokensMarkedForRemoval[0]);
                    m_removedTokenCount++;
                }
                else
                {
                    if (showDebugLogs) Debug.Log("KB: Level is NOT cohesive, unblocking agglomeration center: " + m_tokensMarkedForRemoval[0]);
                    // Removal split the group, so the token is restored and kept for a second
                    // attempt via its neighbours.
                    m_tokensMarkedForRemoval[0].Unblock();
                    m_chosenTokens.Add(m_tokensMarkedForRemoval[0]);
                    m_unremovableTokens.Add(m_tokensMarkedForRemoval[0]);
                }

                m_tokensMarkedForRemoval.RemoveAt(0);
            }
            else
            {
                // Token has already been checked.
                if (showDebugLogs) Debug.Log("KB: " + m_tokensMarkedForRemoval[0] + " has already been checked for removal!");
            }
        }

        if (showDebugLogs) Debug.Log("KB: No more agglomeration canter tokens to remove!");
    }

    private void TryToRemoveProblematicTokens()
    {
        // This method tries to remove unremovable agglomeration center tokens by changing
        // their flippable neighbour tokens first.
        while (m_unremovableTokens.Count > 0)
        {
            bool hasRemovedToken = false;
            List<LevelGenerationToken> flippableNeighbours = new List<LevelGenerationToken>();

            // Loop through all neighbours of the unremovable agglomeration center.
            for (int i = 0; i < m_unremovableTokens[0].neighbourhoodSmall.Count; ++i)
            {
                if (m_unremovableTokens[0].neighbourhoodSmall[i].IsFlippable())
                {
                    // Add it to the neighbour list.
                    flippableNeighbours.Add(m_unremovableTokens[0].neighbourhoodSmall[i]);

                    // Check if it is eligble for having it's cohesion checked.
                    if (m_unremovableTokens[0].neighbourhoodSmall[i].eligibleForCohesionCheck)
                    {
                        // See if it's now removable.
                        hasRemovedToken = TryToRemoveSingleAgglomerationCenter(m_unremovableTokens[0].neighbourhoodSmall[i]);

                        // A neighbour has been removed.
                        if (hasRemovedToken)
                        {
                            if (showDebugLogs) Debug.Log("KB: removed neighbour candidate: " + m_unremovableTokens[0].neighbourhoodSmall[i] + " marking yellow...");
                            break;
                        }
                    }
                    else
                    {
                        if (showDebugLogs) Debug.Log("KB: neighbour: " + m_unremovableTokens[0].neighbourhoodSmall[i] + " not eligible; painting magenta now...");
                    }
                }
            }

            // Check if any neighbour could be removed.
            if (!hasRemovedToken)
            {
                if (showDebugLogs) Debug.Log("KB: could not remove neighbour candidates for token: " + m_unremovableTokens[0] + " marking black...");
            }

            // Remove current token from the unremovable list.
            m_unremovableTokens.RemoveAt(0);
        }

        if (showDebugLogs) Debug.Log("KB: There are no more unremovable agglomeration centers!");
    }

    private bool TryToRemoveSingleAgglomerationCenter(LevelGenerationToken target)
    {
        // Each token gets at most one removal attempt per layout, tracked by
        // eligibleForCohesionCheck.
        if (target.eligibleForCohesionCheck)
        {
            // Current check has been performed.
            target.eligibleForCohesionCheck = false;

            // Remove it.
            target.CreateBlock();
            m_chosenTokens.Remove(target);

            // Compute the number of cohesive bonds now.
            int cohesiveBondsAfterRemoval = cohesionCheckUtil.ComputeCohesiveBonds(m_chosenTokens[0]);

            // Check if we lost bonds.
            if (cohesiveBondsAfterRemoval == m_chosenTokens.Count)
            {
                if (showDebugLogs) Debug.Log("KB: Level is cohesive, removing agglomeration center: " + target);
                m_removedTokenCount++;
                return true;
            }
            else
            {
                if (showDebugLogs) Debug.Log("KB: Level is NOT cohesive, unblocking agglomeration center: " + target);
                m_chosenTokens.Add(target);
                target.Unblock();
            }
        }
        else
        {
            // Token has already been checked.
            if (showDebugLogs) Debug.Log("KB: " + target + " has already been checked for removal!");
        }

        return false;
    }

    private void TryToBalanceOutPlayField()
    {
        RenominateTokens();
        m_nominatedTokens.Shuffle();
        // Every removed token is replaced by a renominated one so the flippable count returns to
        // the desired amount; if there are too few candidates the layout is rejected.
        if (m_removedTokenCount <= m_nominatedTokens.Count)
        {
            for (int i = 0; i < m_removedTokenCount; ++i)
            {
                // Reset first so that Nominate and Choose start from a clean token state after it
                // was blocked.
                m_nominatedTokens[0].Reset();
                m_nominatedTokens[0].Nominate();
                m_nominatedTokens[0].Choose();
                m_chosenTokens.Add(m_nominatedTokens[0]);
                m_nominatedTokens.RemoveAt(0);
            }
            m_satisfyingLevelLayoutCreated = true;
        }
        else
        {
            // All candidates are still added even though the layout is rejected, since the next
            // pass resets everything anyway.
            while (m_nominatedTokens.Count > 0)
            {
                m_nominatedTokens[0].Reset();
                m_nominatedTokens[0].Nominate();
                m_nominatedTokens[0].Choose();
                m_chosenTokens.Add(m_nominatedTokens[0]);
                m_nominatedTokens.RemoveAt(0);
            }
            m_satisfyingLevelLayoutCreated = false;
        }
        m_removedTokenCount = 0;
    }

    private void RenominateTokens()
    {
        LevelGenerationToken currentToken;
        int tokenCount = m_tokens.Count;
        m_nominatedTokens.Clear();
        m_tokensCheckedForRenomination.Clear();
        for (int i = 0; i < tokenCount; ++i)
        {
            if (!m_tokens[i].IsFlippable())
            {
                currentToken = m_tokens[i];
                if (!m_tokensCheckedForRenomination.Contains(currentToken))
                {
                    m_tokensCheckedForRenomination.Add(currentToken);

                    // Last screening.
                    if (currentToken.GetFlippableNeighbourCount(LevelGenerationToken.Neighbourhood.SMALL) > 0
                        && currentToken.GetFlippableNeighbourCount(LevelGenerationToken.Neighbourhood.BIG) <= CHOSEN_BLOCK_MAX_FLIPPABLES)
                    {
                        // Fulfil current token assumptions to be eligible enough and add it to the nominated list.
                        if (CheckNeighbourCriteria(currentToken))
                        {
                            m_nominatedTokens.Add(currentToken);
                        }
                    }
                }
                else
                {
                    if (showDebugLogs) Debug.Log("KB: skipping because checked list contains: " + currentToken);
                }
            }
        }
    }

    private bool CheckNeighbourCriteria(LevelGenerationToken token)
    {
        LevelGenerationToken currentToken = null;
        for (int i = 0; i < token.neighbourhoodSmall.Count; ++i)
        {
            currentToken = token.neighbourhoodSmall[i];
            // A candidate is rejected if a non-flippable direct neighbour is already heavily
            // surrounded by flippable tokens and passes the bond check.
            if (!currentToken.IsFlippable()
                && currentToken.GetFlippableNeighbourCount(LevelGenerationToken.Neighbourhood.BIG) >= NEIGHBOUR_BLOCK_MAX_FLIPPABLES
                && cohesionCheckUtil.CheckNeighbourhoodBond(currentToken))
            {
                if (!m_tokensCheckedForRenomination.Contains(currentToken) && showDebugLogs)
                {
                    Debug.Log("KB: " + currentToken + " is in cohesive neighbourhood: " + cohesionCheckUtil.CheckNeighbourhoodBond(currentToken));
                }
                return false;
            }
        }
        // If screening checks go through, token is a potential candidate.
        return true;
    }

    /// <summary>
    /// Computes neighbourhood for every token.
    /// </summary>
    private void ComputeAllNeighbours()
    {
        for (int i = 0; i < m_tokens.Count; ++i)
        {
            m_tokens[i].ResetNeighbours();
            SetNeighbours(m_tokens[i]);
        }
    }

    private void SetNeighbours(LevelGenerationToken token)
    {
        // Retrieving the token array index in which state the token is in.
        int index = m_tokens.IndexOf(token);

        // Compute the left neighbour index: (index - 1).
        if (index - 1 >= 0 && (index % m_cols != 0))
        {
            token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.SMALL, m_tokens[index - 1]);
            token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.BIG, m_tokens[index - 1]);
            token.leftNeighbour = m_tokens[index - 1];
        }

        // Compute the top neighbour index: (index - cols).
        if (index - m_cols >= 0)
        {
            token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.SMALL, m_tokens[index - m_cols]);
            token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.BIG, m_tokens[index - m_cols]);
            token.topNeighbour = m_tokens[index - m_cols];

            // Diagonals are only added to the big neighbourhood, giving it up to eight cells
            // versus four in the small one.
            if (token.topNeighbour.index % m_cols != 0)
            {
                token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.BIG, m_tokens[token.topNeighbour.index - 1]);
            }

            if ((token.topNeighbour.index + 1) % m_cols != 0)
            {
                token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.BIG, m_tokens[token.topNeighbour.index + 1]);
            }
        }

        // Compute the right neighbour index: (index + 1).
        if (index + 1 < (m_rows * m_cols) && (index % m_cols != (m_cols - 1)))
        {
            token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.SMALL, m_tokens[index + 1]);
            token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.BIG, m_tokens[index + 1]);
            token.rightNeighbour = m_tokens[index + 1];
        }

        // Compute the bottom neighbour index: (i + cols).
        if (index + m_cols < (m_rows * m_cols))
        {
            token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.SMALL, m_tokens[index + m_cols]);
            token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.BIG, m_tokens[index + m_cols]);
            token.bottomNeighbour = m_tokens[index + m_cols];

            if (token.bottomNeighbour.index % m_cols != 0)
            {
                token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.BIG, m_tokens[token.bottomNeighbour.index - 1]);
            }

            if ((token.bottomNeighbour.index + 1) % m_cols != 0)
            {
                token.AddTokenAsNeighbour(LevelGenerationToken.Neighbourhood.BIG, m_tokens[token.bottomNeighbour.index + 1]);
            }
        }
    }

    public byte[] GetPlayfieldState()
    {
        byte[] playfield = new byte[m_cols * m_rows];
        for (int i = 0; i < m_cols * m_rows; ++i)
        {
            // Blocked and empty cells become 1, every other state 0.
            if (m_tokens[i].GetTokenState() == TokenState.BLOCK || m_tokens[i].GetTokenState() == TokenState.TRANSPARENT)
            {
                playfield[i] = 1;
                continue;
            }
            playfield[i] = 0;
        }
        return playfield;
    }
}
