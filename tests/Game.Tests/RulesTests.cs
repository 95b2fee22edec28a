/*
 * The test class registers itself as the level generator's and SolveUtil's listener, so the
 * callback methods at the end set m_levelPrepared and m_solvable, which the tests then assert on.
 * The static dispatcher GameObject is built by the first solvability test and reused by later
 * ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Rules that need no scene: PlayerData's levels, rewards and difficulties, the level generator
    /// with the solver, and a solver result posted from a worker thread to the main thread.
    /// </summary>
    public class RulesTests : ILevelGeneratorListener, ISolveUtilListener
    {
        /// <summary>
        /// Static, so the one GameObject survives the separate class instance that xUnit creates
        /// for each test.
        /// </summary>
        private static UnityMainThreadDispatcher s_dispatcher;
        private bool m_levelPrepared;
        /// <summary>
        /// Null until the listener is called, which tells a result not yet delivered apart from a
        /// false result.
        /// </summary>
        private bool? m_solvable;

        [Theory]
        [InlineData(1, 30, 30)]           // 30 XP per level below level 100
        [InlineData(99, 2970, 148500)]
        [InlineData(100, 3000, 151500)]   // a flat 3000 XP per level from level 100 on
        [InlineData(150, 3000, 301500)]
        public void StarLevelFollowsXp(int level, int requiredXp, int totalXp)
        {
            // Below 100 the requirement is 30 × level, so level 99 needs 2970 and the total is 30
            // × (1+…+99) = 148500; from then on each level adds 3000, so level 150 totals 151500 +
            // 50 × 3000 = 301500.
            Assert.Equal(requiredXp, PlayerData.GetRequiredXPByStarLevel(level));
            Assert.Equal(totalXp, PlayerData.GetTotalRequiredXPByStarLevel(level));
            Assert.Equal(requiredXp, totalXp - PlayerData.GetTotalRequiredXPByStarLevel(level - 1));
            // A level's total is the first XP of the next level: one XP less still reads as the
            // level itself.
            Assert.Equal(level, PlayerData.GetStarLevelByXP(totalXp - 1));
            Assert.Equal(level + 1, PlayerData.GetStarLevelByXP(totalXp));
        }

        [Theory]
        [InlineData(4, RewardType.FORTUNA)]
        [InlineData(6, RewardType.SUPER_FORTUNA)]   // every third level
        public void LevelRewardIsFortunaOrSuperFortuna(int level, RewardType reward)
        {
            Assert.Equal(reward, PlayerData.GetRewardByStarLevel(level));
        }

        [Fact]
        public void UnlockingADifficultyMakesTheNextOneAvailable()
        {
            PlayerData data = new PlayerData();
            // A new player has NOVICE available but not unlocked; only the difficulty after an
            // unlocked one becomes available.
            Assert.True(data.IsDifficultyAvailable(Difficulty.NOVICE));
            Assert.False(data.IsDifficultyUnlocked(Difficulty.NOVICE));
            Assert.False(data.IsDifficultyAvailable(Difficulty.EXPERT));

            // An unlock purchase sets the difficulty's slot.
            data.difficultyStates[(int)Difficulty.NOVICE] = true;
            Assert.True(data.IsDifficultyUnlocked(Difficulty.NOVICE));
            Assert.True(data.IsDifficultyAvailable(Difficulty.EXPERT));
            Assert.False(data.IsDifficultyUnlocked(Difficulty.EXPERT));
            Assert.False(data.IsDifficultyAvailable(Difficulty.MASTER));
        }

        [Fact]
        public void GeneratedBoardIsSolvableInItsRequiredSteps()
        {
            // A novice board as PuzzleModel.CreateLevelAttributes sizes it.
            int tiles = 12;
            // 12 tiles give 3 required steps.
            int requiredSteps = (int)(tiles / 4f);
            Vector2 size = LevelGeneratorUtil.GenerateLevelSize(tiles, false);
            int cols = (int)size.x;
            int rows = (int)size.y;
            // With 12 cells and 3 steps: 12 − (12 − 3) / 2 = 7.5, which truncates to 7 flippable
            // tokens.
            int flippables = (int)((cols * rows) - ((cols * rows - requiredSteps) / 2f));
            List<LevelGenerationToken> tokens = Enumerable.Range(0, cols * rows).Select(i => new LevelGenerationToken()).ToList();

            LevelGeneratorUtil generator = new LevelGeneratorUtil();
            generator.SetLevelGeneratorListener(this);
            generator.GenerateRandomLevel(tokens, cols, rows, flippables, requiredSteps);
            // Generation runs on its own thread; joining it lets the listener flag be set before
            // the assertion reads it.
            generator.JoinThread();
            Assert.True(m_levelPrepared);

            List<TokenState> states = tokens.Select(t => t.GetTokenState()).ToList();
            // The minimum solution must take exactly the steps asked for, so the board is neither
            // easier nor harder.
            Assert.Equal(requiredSteps, SolveUtil.ComputeMinimumSolution(null, states, cols, rows, false, false));

            // Pressing the solution with the game's flip rule (the token and its flippable
            // orthogonal neighbours) leaves no token unsolved.
            byte[] solution = SolveUtil.GetMinimumSolutions().Last();
            for (int i = 0; i < solution.Length; i++)
            {
                if (solution[i] == 1)
                {
                    // Self, left, up, right, down; −1 drops a left or right neighbour across a row
                    // edge, e.g. with 4 columns index 4 has no left neighbour since 4 % 4 == 0,
                    // and out-of-range up or down neighbours fail the bounds check below.
                    foreach (int n in new[] { i, i % cols != 0 ? i - 1 : -1, i - cols, i % cols != cols - 1 ? i + 1 : -1, i + cols })
                    {
                        // Only SOLVED and UNSOLVED tokens flip; tokens in any other state are left
                        // as they are.
                        if (n >= 0 && n < states.Count && (states[n] == TokenState.SOLVED || states[n] == TokenState.UNSOLVED))
                        {
                            states[n] = states[n] == TokenState.SOLVED ? TokenState.UNSOLVED : TokenState.SOLVED;
                        }
                    }
                }
            }
            Assert.DoesNotContain(TokenState.UNSOLVED, states);
        }

        [Theory]
        [InlineData(TokenState.UNSOLVED, true)]    // one press flips both tokens
        [InlineData(TokenState.SOLVED, false)]     // both presses flip both, so one token can't flip alone
        public void SolvabilityFromAWorkerThreadReachesTheListenerOnTheMainThread(TokenState second, bool solvable)
        {
            if (s_dispatcher == null)
            {
                s_dispatcher = new GameObject("d").AddComponent<UnityMainThreadDispatcher>();
            }
            List<TokenState> board = new List<TokenState> { TokenState.UNSOLVED, second };
            SolveUtil.SetSolveUtilListener(this);
            Thread worker = new Thread(() => SolveUtil.ComputeSolvability(board, 2, 1));
            worker.Start();
            worker.Join();
            // The worker has finished, yet no result has arrived: it is queued for the main
            // thread, not delivered on the worker.
            Assert.Null(m_solvable);

            // One engine frame runs the dispatcher's queue, which calls OnReceiveSolvabilityResult
            // here.
            EngineLoop.Frame();
            Assert.Equal(solvable, m_solvable);
        }

        void ILevelGeneratorListener.OnLevelGenerationPrepared(List<LevelGenerationToken> result)
        {
            // Only records that the generator reported a prepared level; the token list is read
            // from the test's own list instead.
            m_levelPrepared = true;
        }

        void ILevelGeneratorListener.OnLevelGenerationComplete()
        {
        }

        void ISolveUtilListener.OnReceiveSolvabilityResult(bool solvable)
        {
            m_solvable = solvable;
        }

        void ISolveUtilListener.OnReceiveHintResults(HashSet<int> indices, bool solvable, long computationTime)
        {
        }
    }
}
