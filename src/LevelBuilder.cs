/*
 * Turns level data into on-screen tokens drawn from a fixed pool. BuildTokenPool must run first,
 * because it instantiates the pooled tokens and measures their size. CreatePlayfield lays out cols
 * by rows pooled tokens, fills a matching list of LevelGenerationToken and hands it to
 * LevelGeneratorUtil, which reports back through the ILevelGeneratorListener callbacks.
 * OnLevelGenerationPrepared copies the generated states onto the tokens, and
 * OnLevelGenerationComplete passes them to the PuzzleModel. RecreateOldPlayfield and
 * CreateTutorialPlayfield rebuild the grid from kept generation data or from a TutorialLevel, and
 * they report to the model directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelBuilder : ILevelGeneratorListener
{
    /// <summary>
    /// Upper bound on grid cells. BuildTokensFromPool indexes the pool by cell, so a grid with cols
    /// times rows above 64 runs past the end of the pool.
    /// </summary>
    private const int MAX_TOKENS = 64;

    public bool debug = false;
    private Transform m_tokenPoolTransform;
    private Transform m_tokenParentTransform;

    private GameObject m_tokenGameObject;
    private Token m_tokenCache;
    private float m_tokenWidth;
    private float m_tokenHeight;
    private int m_cols;
    private int m_rows;
    private List<Token> m_tokenPool = new List<Token>();
    List<Token> m_playfieldTokens;
    private LevelGeneratorUtil m_levelGeneratorUtil;
    private PuzzleModel m_puzzleModel;
    private List<LevelGenerationToken> m_levelGenerationTokens;
    private System.Threading.Thread m_buildThread;

    public LevelBuilder(PuzzleModel model)
    {
        this.m_puzzleModel = model;

        m_levelGeneratorUtil = new LevelGeneratorUtil();
        m_levelGeneratorUtil.SetLevelGeneratorListener(this);

        m_playfieldTokens = new List<Token>();
        m_levelGenerationTokens = new List<LevelGenerationToken>();
    }

    /* GENERAL LEVEL BUILDING */
    public void BuildTokenPool(Transform tokenPoolTransform)
    {
        m_tokenPoolTransform = tokenPoolTransform;
        GameObject TokenPrefab = Resources.Load<GameObject>(GameConstants.TOKEN_PREFAB_PATH);
        m_tokenPool = new List<Token>();

        for (int i = 0; i < MAX_TOKENS; i++)
        {
            m_tokenGameObject = UnityEngine.Object.Instantiate(TokenPrefab);
            m_tokenGameObject.transform.SetParent(tokenPoolTransform);
            m_tokenGameObject.transform.localPosition = new Vector3(0, 0, 0);
            m_tokenGameObject.SetActive(false);
            m_tokenGameObject.name = "Token " + i;
            m_tokenCache = m_tokenGameObject.GetComponent<Token>();
            m_tokenCache.ShowState(TokenState.BLOCK);
            m_tokenCache.MuteDefaultClick = true;
            m_tokenPool.Add(m_tokenCache);
        }
        // Layout spacing comes from the first pooled token's width, and height is set to the same
        // value, treating tokens as square.
        m_tokenWidth = m_tokenPool[0].RectTransform.sizeDelta.x;
        m_tokenHeight = m_tokenWidth;
    }

    /// <summary>
    /// Returns the current tokens to the pool parent and hides them. The pool list itself is
    /// untouched, so each build takes the same objects again, starting from index 0.
    /// </summary>
    private void ClearPlayfield()
    {
        int playfieldSize = m_playfieldTokens.Count;
        for (int i = 0; i < playfieldSize; i++)
        {
            m_playfieldTokens[i].transform.SetParent(m_tokenPoolTransform);
            m_playfieldTokens[i].gameObject.SetActive(false);
        }
        m_playfieldTokens.Clear();
    }

    public void CreatePlayfield(Transform tokenParentTransform, int cols, int rows, int desiredFlippables, int desiredRequiredSteps)
    {
        ClearPlayfield();
        // Cleared so the list holds exactly cols times rows fresh tokens for this level; the same
        // list is what RecreateOldPlayfield reads later.
        m_levelGenerationTokens.Clear();

        m_cols = cols;
        m_rows = rows;
        m_tokenParentTransform = tokenParentTransform;

        BuildTokensFromPool();

        for(int i = 0; i < (m_cols*m_rows); i++)
        {
            m_levelGenerationTokens.Add(new LevelGenerationToken());
        }
        
        // The model is not notified here; notification happens from the listener callbacks
        // OnLevelGenerationPrepared and OnLevelGenerationComplete.
        m_levelGeneratorUtil.GenerateRandomLevel(m_levelGenerationTokens, m_cols, m_rows, desiredFlippables, desiredRequiredSteps);
    }

    /// <summary>
    /// Rebuilds the last generated level from m_levelGenerationTokens and the current m_cols and
    /// m_rows, without running the generator again.
    /// </summary>
    public void RecreateOldPlayfield()
    {
        ClearPlayfield();

        BuildTokensFromPool();

        int levelGenerationTokenCount = m_levelGenerationTokens.Count;
        for (int i = 0; i < levelGenerationTokenCount; i++)
        {
            m_playfieldTokens[i].state = m_levelGenerationTokens[i].GetTokenState();
        }

        m_puzzleModel.OnLevelBuildComplete(m_playfieldTokens, false, 0, 0);
    }

    /* TUTORIAL LEVEL BUILDING */
    public void CreateTutorialPlayfield(TutorialStep step, Transform tokenParentTransform, TutorialLevel tutorialLevel)
    {
        m_tokenParentTransform = tokenParentTransform;

        ClearPlayfield();

        m_rows = tutorialLevel.rows;
        m_cols = tutorialLevel.cols;

        BuildTokensFromPool();

        for (int i = 0; i < (m_cols * m_rows); i++)
        {
            m_playfieldTokens[i].state = tutorialLevel.tokens[i];
        }

        m_puzzleModel.OnLevelBuildComplete(m_playfieldTokens, true, m_cols, m_rows);
    }

    /// <summary>
    /// Places pool tokens in row-major order, with index i*cols + j, centred on the parent. With
    /// cols 4 and width 100, x runs -150, -50, 50, 150. y starts at (rows-1)*height/2 for the top
    /// row and falls by one height per row.
    /// </summary>
    private void BuildTokensFromPool()
    {
        for (int i = 0; i < m_rows; i++)
        {
            for (int j = 0; j < m_cols; j++)
            {
                m_tokenCache = m_tokenPool[i * m_cols + j];
                m_tokenCache.Initialize();
                m_tokenCache.transform.SetParent(m_tokenParentTransform);
                float x = -1 * (m_cols - 1) * m_tokenWidth / 2 + j * m_tokenWidth;
                float y = (m_rows - 1) * m_tokenHeight / 2 - i * m_tokenHeight;
                m_tokenCache.RectTransform.anchoredPosition = new Vector3(x, y, 0);
                m_tokenCache.index = i * m_cols + j;
                m_playfieldTokens.Add(m_tokenCache);
            }
        }
    }

    /// <summary>
    /// States are copied index for index, so result must line up with the row-major playfield
    /// order. JoinThread is queued on UnityMainThreadDispatcher so that it runs on Unity's main
    /// thread.
    /// </summary>
    public void OnLevelGenerationPrepared(List<LevelGenerationToken> result)
    {
        int resultCount = result.Count;
        for (int i = 0; i < resultCount; i++)
        {
            m_playfieldTokens[i].state = result[i].GetTokenState();
        }
      
        UnityMainThreadDispatcher.Instance().Enqueue(m_levelGeneratorUtil.JoinThread);
    }

    public void OnLevelGenerationComplete()
    {
        m_puzzleModel.OnLevelBuildComplete(m_playfieldTokens, false, 0, 0);
    }
}
