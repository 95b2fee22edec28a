using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

/**
 * Manages computations for:
 *  - Solvability of a given state.
 *  - One solution for a given state.
 *  - Minimum solutions for a given state.
 *  - All solutions for a given state.
 **/
public class SolveUtil
{
    private static byte[] m_baseSolution;
    private static List<byte[]> m_totalSolutions;
    private static List<byte[]> m_quietPatterns;
    private static HashSet<int> m_solutionIndices;
    private static List<byte[]> m_minimumSolutions = new List<byte[]>();

    // --------------------------------------------------
    private static ISolveUtilListener m_solveUtilListener;
    private static bool m_showDebug;
    // --------------------------------------------------

    /** External (and interface) setup
     * 
     */
    public static void SetSolveUtilListener(ISolveUtilListener listener)
    {
        m_solveUtilListener = listener;
    }

    public static void RemoveSolveUtilListener()
    {
        m_solveUtilListener = null;
    }

    /**
     * ComputeSolvability
     *     => This function will check for the given puzzle state if a state of zero is reachable.
     * Params:
     *  - currentPuzzleState: current state of tokens for the current puzzle
     *  - cols, rows: size of the given puzzle
     * Return: Void (the listener is informed whether the puzzle is solvable).
     */
    public static void ComputeSolvability(List<TokenState> currentPuzzleState, int cols, int rows)
    {
        bool isPuzzleSolvable = ComputeBaseSolution(currentPuzzleState, cols, rows);

        // The result is posted to the main thread, which suggests this may be called from a worker
        // thread.
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            // Unlike the hint path, this does not check for a null listener. A listener must be
            // set before calling, or the queued action throws.
            m_solveUtilListener.OnReceiveSolvabilityResult(isPuzzleSolvable);
        });
    }

    /**
     * ComputeMinimumSolution
     *     => This function computes (if the given puzzle is solvable) all solutions
     *     for the puzzle and resolves the best solution with the least amount 
     *     of steps (= highlighted tokens) and returns it.
     * Params:
     *  - currentPuzzleState: current state of tokens for the current puzzle
     *  - cols, rows: size of the given puzzle
     * Return: The amount of indices that are marked as solutions
     */
    public static int ComputeMinimumSolution(Thread operationalThread, List<TokenState> currentPuzzleState, int cols, int rows, bool informListener, bool showDebug)
    {
        Stopwatch watch = Stopwatch.StartNew();

        m_showDebug = showDebug;
                
        // The set is reused across calls and handed to the listener, so later calls change what an
        // earlier listener callback sees.
        if(m_solutionIndices == null)
        {
            m_solutionIndices = new HashSet<int>();
        }
        else
        {
            m_solutionIndices.Clear();
        }

        // m_showDebug is set first so ComputeBaseSolution and its helpers log according to this
        // call's flag.
        bool isPuzzleSolvable = ComputeBaseSolution(currentPuzzleState, cols, rows);

        if(isPuzzleSolvable)
        {
            m_totalSolutions = new List<byte[]>();
            m_totalSolutions.Add(m_baseSolution);

            if (m_quietPatterns.Count > 0)
            {
                // Sizes 1..k across all subsets give 2^k - 1 combinations; together with the base
                // solution that is all 2^k solutions. With k=4 that is 16 candidates, and the
                // count doubles with each extra free variable.
                for (int i = 1; i <= m_quietPatterns.Count; i++)
                {
                    ComputeAllSolutionsOfRange(i, m_quietPatterns, m_totalSolutions, showDebug);
                }
            }

            ParseSolutionToIndices(FindMinimumSolution(cols, rows));
            if (showDebug) PrintSolution();

        }
        else
        {
            Debug.Log("The puzzle cannot be solved!");
        }

        watch.Stop();
        if (m_showDebug)
        {
            UnityEngine.Debug.Log("QZ: Elapsed time: " + watch.ElapsedMilliseconds);
        }

        if (m_solveUtilListener != null && informListener)
        {
            //* http://answers.unity.com/comments/1599561/view.html *//
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // Runs later on the main thread. It reads m_solutionIndices at that moment, not a
                // copy made when it was queued.
                m_solveUtilListener.OnReceiveHintResults(m_solutionIndices, isPuzzleSolvable, watch.ElapsedMilliseconds);
            });
        }

        // Returns 0 when the puzzle cannot be solved, because the set was cleared above.
        return m_solutionIndices.Count;
    }

    /**
     * Compute the base solution for a given puzzle.
     *  => Also detects the quiet patterns for the given puzzle.
     * Params:
     *  - currentPuzzleState: current state of tokens for the current puzzle
     *  - cols, rows: size of the given puzzle
     * Return: Whether the puzzle is solvable or not
     */
    private static bool ComputeBaseSolution(List<TokenState> currentPuzzleState, int cols, int rows)
    {
        InitializeBaseSolution(currentPuzzleState);
        byte[,] augmentedRuleSetMatrix = ComputeRuleSet(currentPuzzleState, cols, rows);
        if (m_showDebug)
        {
            PrintAugmentedRuleSetMatrix(augmentedRuleSetMatrix);
        }

        DoForwardSubstitution(augmentedRuleSetMatrix, cols, rows);
        DoBackSubstitution(augmentedRuleSetMatrix, cols, rows);

        if (m_showDebug)
        {
            Debug.Log("--------- AFTER BACK SUBSTITUTION ---------");
            PrintAugmentedRuleSetMatrix(augmentedRuleSetMatrix);
        }

        // Must come after back substitution, because quiet patterns are read from the fully
        // reduced matrix.
        m_quietPatterns = new List<byte[]>();
        FindQuietPatterns(augmentedRuleSetMatrix, cols, rows);

        // Must run last, since it reads the right-hand side in its final reduced form.
        return CheckBaseSolution(augmentedRuleSetMatrix, cols, rows);
    }
    
    /**
     * Initializes the base solution.
     * Params:
     *  - currentPuzzleState: current state of tokens for the current puzzle
     * Return: Void.
     */
    private static void InitializeBaseSolution(List<TokenState> _currentPuzzleState)
    {
        // The right-hand side starts as 1 for each UNSOLVED token, the tokens that must be flipped
        // an odd number of times.
        m_baseSolution = new byte[_currentPuzzleState.Count];

        for (int i = 0; i < _currentPuzzleState.Count; i++)
        {
            if(_currentPuzzleState[i] == TokenState.UNSOLVED)
            {
                m_baseSolution[i] = 1;
            }
            else
            {
                m_baseSolution[i] = 0;
            }
        }
    }

    /**
     * Computes the rule set matrix with neighbour rules.
     * Params:
     *  - currentPuzzleState: current state of tokens for the current puzzle
     *  - cols, rows: size of the given puzzle
     * Return: The rule set matrix with neighbour rules.
     */
    private static byte[,] ComputeRuleSet(List<TokenState> currentPuzzleState, int cols, int rows)
    {
        // Square system over GF(2): column i says which tokens pressing token i flips, and
        // m_baseSolution is the right-hand side. Its size is (cols*rows)^2 bytes, so a 10x10 grid
        // already needs 10,000 entries.
        byte[,] augmentedRuleSetMatrix = new byte[cols * rows, cols * rows];

        for (int i = 0; i < augmentedRuleSetMatrix.GetLength(1); i++)
        {
            byte[] currentColumn = new byte[augmentedRuleSetMatrix.GetLength(0)];
            SetNeighbourIndicesInColumn(currentPuzzleState, currentColumn, i, cols, rows);
            for (int j = 0; j < currentColumn.Length; j++)
            {
                augmentedRuleSetMatrix[j, i] = currentColumn[j];
            }
        }

        return augmentedRuleSetMatrix;
    }

    /**
     * Setting the neighbours a token has in one column.
     * Params:
     *  - currentPuzzleState: current state of tokens for the current puzzle
     *  - currentColumn: current column, which shall be filled with 0/1
     *  - tokenIndex: index of the current token to set neighbours around
     *  - cols, rows: size of the given puzzle
     * Return: Void.
     */
    private static void SetNeighbourIndicesInColumn(List<TokenState> currentPuzzleState, byte[] currentColumn, int tokenIndex, int cols, int rows)
    {
        //Index above
        if (tokenIndex - cols >= 0)
        {
            // Only UNSOLVED or SOLVED neighbours get a 1, so the matrix depends on the current
            // state and not just the grid shape. Any other TokenState is treated as unaffected by
            // a press.
            if (currentPuzzleState[tokenIndex - cols] == TokenState.UNSOLVED || currentPuzzleState[tokenIndex - cols] == TokenState.SOLVED)
            {
                currentColumn[tokenIndex - cols] = 1;
            }
        }

        //Right neighbour
        if (tokenIndex + 1 < rows * cols && tokenIndex % cols != cols - 1)
        {
            if (currentPuzzleState[tokenIndex + 1] == TokenState.UNSOLVED || currentPuzzleState[tokenIndex + 1] == TokenState.SOLVED)
            {
                currentColumn[tokenIndex + 1] = 1;
            }
        }

        //Index below
        if (tokenIndex + cols < rows * cols)
        {
            if (currentPuzzleState[tokenIndex + cols] == TokenState.UNSOLVED || currentPuzzleState[tokenIndex + cols] == TokenState.SOLVED)
            {
                currentColumn[tokenIndex + cols] = 1;
            }
        }

        //Left neighbour
        if (tokenIndex - 1 >= 0 && tokenIndex % cols != 0)
        {
            if (currentPuzzleState[tokenIndex - 1] == TokenState.UNSOLVED || currentPuzzleState[tokenIndex - 1] == TokenState.SOLVED)
            {
                currentColumn[tokenIndex - 1] = 1;
            }
        }

        //Set the current index to one as well
        currentColumn[tokenIndex] = 1;
    }

    /**
     * Forward substitution (up to rref = row reduced echelon form).
     * Params:
     *  - augmentedRuleSetMatrix: augmented rule set matrix
     *  - cols, rows: size of the given puzzle
     * Return: Void.
     */
    private static void DoForwardSubstitution(byte[,] augmentedRuleSetMatrix, int cols, int rows)
    {
        bool findingRowToSwap = false;

        for (int i = 0; i < cols * rows; i++)
        {
            // A swap is searched for only when the pivot is 0. If no lower row has a 1 in this
            // column, the column stays pivot-free and later becomes a free variable in
            // FindQuietPatterns.
            if (augmentedRuleSetMatrix[i, i] == 0)
            {
                findingRowToSwap = true;
            }

            if (findingRowToSwap)
            {
                int rowToSwapWithIndex = FindRowToSwapWith(augmentedRuleSetMatrix, i, cols, rows);
                if (rowToSwapWithIndex != int.MinValue)
                    SwapRows(augmentedRuleSetMatrix, cols, rows, i, rowToSwapWithIndex);

                if (m_showDebug) PrintAugmentedRuleSetMatrix(augmentedRuleSetMatrix);
            }

            // Elimination runs even when no pivot was found. ClearColumn then XORs a zero-pivot
            // row into rows below, which leaves their column-i bit unchanged.
            ClearColumn(augmentedRuleSetMatrix, cols, rows, i, m_baseSolution, true);

            findingRowToSwap = false;
        }
    }

    /**
     * Find row to swap with.
     * Params:
     *  - augmentedRuleSetMatrix: augmented rule set matrix
     *  - identityIndex: index of the row & column to search
     *  - cols, rows: size of the given puzzle
     * Return: Swap row index (or int.MinValue if no row could be found)
     */
    private static int FindRowToSwapWith(byte[,] augmentedRuleSetMatrix, int identityIndex, int cols, int rows)
    {
        // Only rows below the pivot are searched, so rows already reduced keep their pivots.
        for (int i = identityIndex + 1; i < cols * rows; i++)
        {
            if (augmentedRuleSetMatrix[i, identityIndex] == 1)
            {
                return i;
            }
        }

        return int.MinValue;
    }

    /**
     * Swap rows.
     * Params:
     *  - augmentedRuleSetMatrix: augmented rule set matrix
     *  - cols, rows: size of the given puzzle
     *  - identityRowIndex: current row index to swap
     *  - indexToSwapWith: index of the row to swap with
     * Return: Void.
     */
    private static void SwapRows(byte[,] augmentedRuleSetMatrix, int cols, int rows, int identityRowIndex, int rowToSwapWithIndex)
    {
        if (m_showDebug) Debug.Log("Swapping row " + identityRowIndex + " with row " + rowToSwapWithIndex);
        byte[] tempRow = new byte[cols * rows];
        // The right-hand side is swapped together with the matrix rows. Otherwise m_baseSolution
        // would no longer line up with the equations it belongs to.
        byte tempBaseSolutionState = m_baseSolution[identityRowIndex];

        for (int i = 0; i < cols * rows; i++)
        {
            tempRow[i] = augmentedRuleSetMatrix[identityRowIndex, i];
        }

        for (int i = 0; i < cols * rows; i++)
        {
            augmentedRuleSetMatrix[identityRowIndex, i] = augmentedRuleSetMatrix[rowToSwapWithIndex, i];
            augmentedRuleSetMatrix[rowToSwapWithIndex, i] = tempRow[i];
        }

        m_baseSolution[identityRowIndex] = m_baseSolution[rowToSwapWithIndex];
        m_baseSolution[rowToSwapWithIndex] = tempBaseSolutionState;
    }

    /**
     * Clears a column of the rule set matrix.
     * Params:
     *  - augmentedRuleSetMatrix: augmented rule set matrix
     *  - cols, rows: size of the given puzzle
     *  - identityIndex: index of the row & column to clear
     *  - currentBaseSolutionState: current base solution
     *  - forward: eliminate forward or backward?
     * Return: Void.
     */
    private static void ClearColumn(byte[,] augmentedRuleSetMatrix, int cols, int rows, int identityIndex, byte[] currentBaseSolutionState, bool forward)
    {
        if (forward)
        {
            for (int i = identityIndex + 1; i < augmentedRuleSetMatrix.GetLength(0); i++)
            {
                if (augmentedRuleSetMatrix[i, identityIndex] == 1)
                {
                    if (m_showDebug) Debug.Log("Elimating row " + i + " with row " + identityIndex);
                    AddRowsXOR(augmentedRuleSetMatrix, cols, rows, identityIndex, i, currentBaseSolutionState);
                }
            }
        }
        else
        {
            for (int i = identityIndex - 1; i >= 0; i--)
            {
                if (augmentedRuleSetMatrix[i, identityIndex] == 1)
                {
                    if (m_showDebug) Debug.Log("Elimating row " + i + " with row " + identityIndex);
                    AddRowsXOR(augmentedRuleSetMatrix, cols, rows, identityIndex, i, currentBaseSolutionState);
                }
            }
        }

        if (m_showDebug) PrintAugmentedRuleSetMatrix(augmentedRuleSetMatrix);
    }

    /**
     * Do back substitution.
     * Params:
     *  - augmentedRuleSetMatrix: augmented rule set matrix
     *  - cols, rows: size of the given puzzle
     * Return: Void.
     */
    private static void DoBackSubstitution(byte[,] augmentedRuleSetMatrix, int cols, int rows)
    {
        for (int i = (cols * rows) - 1; i >= 0; i--)
        {
            // Runs from the last column to the first so that each pivot row is used to clear the
            // entries above it after the rows below are already reduced.
            ClearColumn(augmentedRuleSetMatrix, cols, rows, i, m_baseSolution, false);
        }
    }

    /**
     * Find quiet patterns.
     * Params:
     *  - augmentedRuleSetMatrix: augmented rule set matrix
     *  - cols, rows: size of the given puzzle
     * Return: Void.
     */
    private static void FindQuietPatterns(byte[,] augmentedRuleSetMatrix, int cols, int rows)
    {
        m_quietPatterns = new List<byte[]>();

        //Find all rows in the current augmented rule set matrix which hold a leading zero,
        //which indicate "free dimensions" in the solution space = can be set to any binary value!
        //  => we need to find (the minimum) solution(s) based of these dimensions
        for (int i = 0; i < rows * cols; i++)
        {
            //check for diagonal position of the current row
            if (augmentedRuleSetMatrix[i, i] == 0)
            {
                //find row pattern
                for (int j = 0; j < rows * cols; j++)
                {
                    //detect (incomplete) quiet pattern
                    if (augmentedRuleSetMatrix[j, i] == 1)
                    {
                        byte[] quietPattern = new byte[rows * cols];

                        //find quiet pattern
                        for (int k = 0; k < rows * cols; k++)
                        {
                            if (k == i)
                            {
                                // The free variable is set to 1 and every pivot variable takes its
                                // column entry. In GF(2), -a equals a, so this vector solves the
                                // homogeneous system and pressing it changes nothing on the board.
                                quietPattern[k] = 1;
                            }
                            else
                            {
                                quietPattern[k] = augmentedRuleSetMatrix[k, i];
                            }
                        }

                        m_quietPatterns.Add(quietPattern);
                        break;
                    }
                }
            }
        }

        /* DEBUG */
        string debugString = string.Empty;

        for (int i = 0; i < m_quietPatterns.Count; i++)
        {
            for (int j = 0; j < m_quietPatterns[i].Length; j++)
            {
                debugString += m_quietPatterns[i][j] + " | ";
            }
            debugString = string.Empty;
        }
    }

    /**
     * Adding rows (bytes) via XOR (performing an addition in a 2D binary field).
     * Params:
     *  - augmentedRuleSetMatrix: augmented rule set matrix
     *  - cols, rows: size of the given puzzle
     *  - firstRowIndex: index of the row to add
     *  - secondRowIndex: index of the row to add to
     *  - currentBaseSolutionState: current base solution
     * Return: Void.
     */
    private static void AddRowsXOR(byte[,] augmentedRuleSetMatrix, int cols, int rows, int firstRowIndex, int secondRowIndex, byte[] currentBaseSolutionState)
    {
        for (int i = 0; i < augmentedRuleSetMatrix.GetLength(1); i++)
        {
            augmentedRuleSetMatrix[secondRowIndex, i] = (byte)(augmentedRuleSetMatrix[secondRowIndex, i] ^ augmentedRuleSetMatrix[firstRowIndex, i]);
        }

        // Every row operation must also be applied to the right-hand side. This is what turns
        // m_baseSolution into the solution vector by the end of back substitution.
        currentBaseSolutionState[secondRowIndex] = (byte)(currentBaseSolutionState[secondRowIndex] ^ currentBaseSolutionState[firstRowIndex]);

        byte[] result = new byte[cols * rows];
        Buffer.BlockCopy(augmentedRuleSetMatrix, (cols * rows) * secondRowIndex, result, 0, (cols * rows));
    }

    /**
     * Check base solution.
     * Params:
     *  - augmentedRuleSetMatrix: augmented rule set matrix
     *  - cols, rows: size of the given puzzle
     * Return: Solution is OK.
     */
    private static bool CheckBaseSolution(byte[,] augmentedRuleSetMatrix, int cols, int rows)
    {
        string debugString = string.Empty;
        for (int i = 0; i < cols * rows; i++)
        {
            for (int j = 0; j < cols * rows; j++)
            {
                debugString = debugString + augmentedRuleSetMatrix[j, i] + " ";
            }
            debugString = debugString + " | " + m_baseSolution[i];
            debugString += "\n";
        }
        if (m_showDebug) Debug.Log(debugString);

        // A row with right-hand side 1 whose coefficients are all zero reads as 0 = 1, which means
        // the puzzle has no solution.
        for (int i = 0; i < m_baseSolution.Length; i++)
        {
            if (m_baseSolution[i] == 1)
            {
                byte[] result = new byte[cols * rows];
                // BlockCopy offsets count bytes. This works only because the element type is byte
                // and a rectangular array is stored row-major, so row i starts at (cols*rows)*i.
                Buffer.BlockCopy(augmentedRuleSetMatrix, (cols * rows) * i, result, 0, (cols * rows));
                if (m_showDebug) Debug.Log("Checking row " + i + " for solution...");

                string rowDebugString = string.Empty;
                for (int j = 0; j < result.Length; j++)
                {
                    rowDebugString = rowDebugString + result[j] + " ";
                }
                if (m_showDebug) Debug.Log(rowDebugString + " | " + m_baseSolution[i]);

                bool allZero = !result.Any(b => b != 0);

                if (allZero)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /**
     * Compute all solutions of a given range.
     * Params:
     *  - selectionSize: amount of quiet patterns to combine
     *  - quietPatterns: List of all quiet patterns to combine
     *  - solutions: All solutions (totoaled) that were computed (so far)
     * Return: Void.
     */
    private static void ComputeAllSolutionsOfRange(int selectionSize, List<byte[]> quietPatternsToCombine, List<byte[]> solutions, bool showDebug)
    {
        // Only selection sizes from 1 to the pattern count are valid. ComputeMinimumSolution
        // always calls it within that range.
        if (selectionSize > 0 && selectionSize <= quietPatternsToCombine.Count)
        {
            int[] selection = new int[selectionSize];

            for (int i = 0; i < selectionSize; i++)
            {
                selection[i] = i;
            }

            ComputeQuietPatternCombination(selection, quietPatternsToCombine, solutions, showDebug);

            int index = selectionSize - 1;
            bool resetLastIndex = false;

            while (index >= 0)
            {
                // Largest value allowed at position index while leaving room for the positions
                // after it. With 5 patterns and a selection of 3, position 0 can go up to 2.
                var max = quietPatternsToCombine.Count - ((selection.Length - index));
                if (selection[index] + 1 <= max)
                {
                    selection[index]++;
                    if (resetLastIndex)
                    {
                        // After a carry from a higher position, the later positions are reset to
                        // consecutive values. This keeps each selection strictly increasing, so no
                        // subset is produced twice.
                        for (int i = index + 1; i < selection.Length; i++)
                        {
                            selection[i] = selection[i - 1] + 1;
                        }

                        resetLastIndex = false;
                        index = selectionSize - 1;
                    }
                    ComputeQuietPatternCombination(selection, quietPatternsToCombine, solutions, showDebug);
                }
                else
                {
                    index--;
                    resetLastIndex = true;
                }
            }
        }
        else
        {
            Debug.LogError("Selection size cannot be greater than amount of elements to select!");
        }
    }

    /**
     * Compute a quiet pattern combination.
     * Params:
     *  - quietPatternsToCombineIndices: Quiet pattern indices to combine
     *  - quietPatternsToCombine: List of all quiet patterns to combine
     *  - solutions: All solutions (totoaled) that were computed (so far)
     * Return: Void.
     */
    private static void ComputeQuietPatternCombination(int[] quietPatternsToCombineIndices, List<byte[]> quietPatternsToCombine, List<byte[]> combinations, bool showDebug)
    {
        string debugString = string.Empty;
        string patternDebugString = string.Empty;

        if (quietPatternsToCombineIndices.Length > 0)
        {
            if (showDebug)
            {
                for (int i = 0; i < quietPatternsToCombineIndices.Length; i++)
                {
                    debugString += "[" + quietPatternsToCombineIndices[i] + "] ";
                }
                Debug.Log(debugString);

                for (int i = 0; i < quietPatternsToCombine.Count; i++)
                {
                    patternDebugString = "Quiet pattern " + i + ": ";
                    for (int j = 0; j < quietPatternsToCombine[i].Length; j++)
                    {
                        patternDebugString += "[" + quietPatternsToCombine[i][j] + "] ";
                    }
                    Debug.Log(patternDebugString);
                }
            }

            //Performing a binary addition via XOR
            byte[] combination = new byte[quietPatternsToCombine[0].Length];
            // Each selected pattern is XOR-ed in once. Combined with the base solution below, this
            // gives one more solution, because adding a quiet pattern keeps the result on the
            // board the same.
            for (int i = 0; i < quietPatternsToCombineIndices.Length; i++)
            {
                for (int j = 0; j < quietPatternsToCombine[i].Length; j++)
                {
                    combination[j] = (byte)(combination[j] ^ quietPatternsToCombine[quietPatternsToCombineIndices[i]][j]);
                }

                if (showDebug)
                {
                    patternDebugString = "Result pattern " + i + ": ";
                    for (int j = 0; j < combination.Length; j++)
                    {
                        patternDebugString += "[" + combination[j] + "] ";
                    }
                    Debug.Log(patternDebugString);
                }
            }

            if (showDebug)
            {
                Debug.Log("QZ: - - - - -");

                debugString = "Pattern to combine base solution with: ";
                for (int i = 0; i < combination.Length; i++)
                {
                    debugString += "[" + combination[i] + "] ";
                }
                Debug.Log(debugString);

                debugString = "base solution: ";
                for (int i = 0; i < m_baseSolution.Length; i++)
                {
                    debugString += "[" + m_baseSolution[i] + "] ";
                }
                Debug.Log(debugString);
            }


            for (int j = 0; j < m_baseSolution.Length; j++)
            {
                combination[j] = (byte)(combination[j] ^ m_baseSolution[j]);
            }

            if (showDebug)
            {
                debugString = "End result pattern: ";
                for (int i = 0; i < combination.Length; i++)
                {
                    debugString += "[" + combination[i] + "] ";
                }
                Debug.Log(debugString);
                Debug.Log("QZ: - - - - -");
            }

            //Add new solution combination to the collection
            combinations.Add(combination);
        }
    }

    /**
     * Find minimum solution.
     * Params:
     *  - cols, rows: size of the given puzzle
     * Return: The minimum solution.
     */
    private static byte[] FindMinimumSolution(int _cols, int _rows)
    {
        // If m_totalSolutions is empty this stays MaxValue and the index fails. It always holds at
        // least the base solution when this is called.
        int minimumSolutionIndex = Int32.MaxValue;
        int minimumSteps = Int32.MaxValue;

        for (int i = 0; i < m_totalSolutions.Count; i++)
        {
            int currentSolutionSteps = 0;
            for (int j = 0; j < m_totalSolutions[i].Length; j++)
            {
                if (m_totalSolutions[i][j] == 1)
                {
                    currentSolutionSteps++;
                }
            }

            // Ties are added to m_minimumSolutions but still replace minimumSolutionIndex, so the
            // returned solution is the last one found with the minimum press count.
            if (currentSolutionSteps == minimumSteps)
            {
                m_minimumSolutions.Add(m_totalSolutions[i]);
                minimumSolutionIndex = i;
            }
            else if (currentSolutionSteps < minimumSteps)
            {
                minimumSteps = currentSolutionSteps;
                minimumSolutionIndex = i;

                // m_minimumSolutions is never cleared between calls unless a smaller count is
                // found. Entries from earlier puzzles can remain when the first count ties.
                m_minimumSolutions.Clear();
                m_minimumSolutions.Add(m_totalSolutions[i]);
            }
        }

        return m_totalSolutions[minimumSolutionIndex];
    }

    /**
     * Parses a solution into an indices list.
     * Params:
     *  - solution: solution to parse to indices
     * Return: Void.
     */
    private static void ParseSolutionToIndices(byte[] solution)
    {
        for (int i = 0; i < solution.Length; i++)
        {
            if (solution[i] == 1)
            {
                m_solutionIndices.Add(i);
            }
        }
    }

    /**
     * Prints solution.
     * Return: Void.
     */
    private static void PrintSolution()
    {
        string debugString = string.Empty;
        debugString = debugString + "The puzzle is solvable in " + m_solutionIndices.Count + " steps: \n";
        foreach (int indexToHighlight in m_solutionIndices)
        {
            debugString = debugString + indexToHighlight + " -> ";
        }
        debugString += "done";
        Debug.Log(debugString);
    }

    /**
     * Prints the augmented rule set matrix.
     * Params:
     *  - augmentedRuleSetMatrix: The matrix to print
     * Return: Void.
     */
    private static void PrintAugmentedRuleSetMatrix(byte[,] augmentedRuleSetMatrix)
    {
        string debugString = string.Empty;
        for (int i = 0; i < augmentedRuleSetMatrix.GetLength(0); i++)
        {
            for (int j = 0; j < augmentedRuleSetMatrix.GetLength(1); j++)
            {
                debugString = debugString + augmentedRuleSetMatrix[i, j] + " | ";
            }
            debugString += "\n";
        }

        Debug.Log(debugString);
    }

    /**
     * Returns the currently computed solution (it could be the base solution - that's not minimized!)
     * Params:
     * Return: Current solution (might not by the minimum solution depending on the state of the computation)
     */
    public static byte[] GetSolution()
    {
        // After any solve call this holds the reduced right-hand side, with free variables set to
        // 0, rather than the initial state.
        return m_baseSolution;
    }

    /**
     * Returns the list of minimum solutions.
     * Params:
     * Return: Minimum solutions.
     */
    public static List<byte[]> GetMinimumSolutions()
    {
        return m_minimumSolutions;
    }

    /**
     * Returns the lsit of all solutions.
     * Params:
     * Return: All solutions.
     */
    public static List<byte[]> GetAllSolutions()
    {
        return m_totalSolutions;
    }
}
