/*
 * Holds one grid cell's state and links for the level generator, apart from the on-screen Token.
 * Each cell starts as BLOCK and keeps direct links to its eight surrounding cells. It also keeps
 * two neighbour lists, SMALL and BIG, which the flip and count methods read. Nominate, Choose and
 * Reset form a selection cycle: a cell must be nominated before it can be chosen, choosing makes
 * it SOLVED, and Reset returns it to an unselected BLOCK.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerationToken
{
    public enum Neighbourhood
    {
        SMALL,
        BIG
    }

    private TokenState m_state;

    public LevelGenerationToken()
    {
        m_state = TokenState.BLOCK;

        neighbourhoodSmall = new List<LevelGenerationToken>();
        neighbourhoodBig = new List<LevelGenerationToken>();
        chosen = false;
        nominated = false;
        aggregationCenter = false;
        eligibleForCohesionCheck = true;
    }

    public int index { get; set; }

    public LevelGenerationToken leftNeighbour { get; set; }
    public LevelGenerationToken topNeighbour { get; set; }
    public LevelGenerationToken rightNeighbour { get; set; }
    public LevelGenerationToken bottomNeighbour { get; set; }
    public LevelGenerationToken topLeftNeighbour { get; set; }
    public LevelGenerationToken topRightNeighbour { get; set; }
    public LevelGenerationToken bottomLeftNeighbour { get; set; }
    public LevelGenerationToken bottomRightNeighbour { get; set; }
    public bool chosen { get; set; }
    public bool nominated { get; set; }
    public bool eligibleForCohesionCheck { get; set; }
    public bool aggregationCenter { get; set; }
    public List<LevelGenerationToken> neighbourhoodSmall { get; set; }
    public List<LevelGenerationToken> neighbourhoodBig { get; set; }

    public void SetTokenState(TokenState state)
    {
        m_state = state;
    }

    /// <summary>
    /// Any state other than UNSOLVED becomes UNSOLVED, so a BLOCK cell also becomes UNSOLVED.
    /// </summary>
    private void InvertState()
    {
        if (m_state == TokenState.UNSOLVED)
        {
            m_state = TokenState.SOLVED;
        }
        else
        {
            m_state = TokenState.UNSOLVED;
        }
    }

    /// <summary>
    /// Adding the same token twice to one list has no effect, and the two lists are filled
    /// independently of each other.
    /// </summary>
    public void AddTokenAsNeighbour(Neighbourhood neighbourhood, LevelGenerationToken token)
    {
        switch(neighbourhood)
        {
            case Neighbourhood.SMALL:
                if(!neighbourhoodSmall.Contains(token))
                {
                    neighbourhoodSmall.Add(token);
                }
                break;
            case Neighbourhood.BIG:
                if(!neighbourhoodBig.Contains(token))
                {
                    neighbourhoodBig.Add(token);
                }
                break;
        }
    }

    /// <summary>
    /// Inverts the cell itself whatever its state. Each neighbour in neighbourhoodSmall is inverted
    /// only when it is flippable, so blocks around the cell stay blocks.
    /// </summary>
    public void SilentFlip()
    {
        InvertState();
        SetTokenState(m_state);
        int count = neighbourhoodSmall.Count;
        for(int i = 0; i < count; i++)
        {
            if(neighbourhoodSmall[i].IsFlippable())
            {
                neighbourhoodSmall[i].InvertState();
                neighbourhoodSmall[i].SetTokenState(neighbourhoodSmall[i].GetTokenState());
            }
        }
    }

    /// <summary>
    /// Only SOLVED and UNSOLVED count as flippable; BLOCK and any other state are fixed.
    /// </summary>
    public bool IsFlippable()
    {
        return m_state == TokenState.SOLVED || m_state == TokenState.UNSOLVED;
    }

    /// <summary>
    /// Clears only neighbourhoodSmall; neighbourhoodBig and the directional links stay as they
    /// were.
    /// </summary>
    public void ResetNeighbours()
    {
        neighbourhoodSmall.Clear();
    }

    public bool Nominate()
    {
        if(!nominated && !chosen)
        {
            nominated = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fails unless Nominate succeeded earlier and the cell is not yet chosen, so a cell is chosen
    /// at most once until Reset.
    /// </summary>
    public bool Choose()
    {
        if(nominated && !chosen)
        {
            chosen = true;
            SetTokenState(TokenState.SOLVED);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the selection flags and makes the cell a BLOCK again. aggregationCenter and the
    /// neighbour lists are left unchanged.
    /// </summary>
    public void Reset()
    {
        nominated = false;
        chosen = false;
        eligibleForCohesionCheck = true;
        SetTokenState(TokenState.BLOCK);
    }

    /// <summary>
    /// Counts only flippable entries. For example, a small neighbourhood of one BLOCK and two
    /// SOLVED cells gives 2.
    /// </summary>
    public int GetFlippableNeighbourCount(Neighbourhood neighbourhood)
    {
        int flippableCount = 0;

        switch (neighbourhood)
        {
            case Neighbourhood.SMALL:
                int smallCount = neighbourhoodSmall.Count;
                for(int i = 0; i < smallCount; i++)
                {
                    if(neighbourhoodSmall[i].IsFlippable())
                    {
                        flippableCount++;
                    }
                }
                break;
            case Neighbourhood.BIG:
                int bigCount = neighbourhoodBig.Count;
                for (int i = 0; i < bigCount; i++)
                {
                    if (neighbourhoodBig[i].IsFlippable())
                    {
                        flippableCount++;
                    }
                }
                break;
        }

        return flippableCount;
    }

    public void CreateBlock()
    {
        SetTokenState(TokenState.BLOCK);
    }

    public void Unblock()
    {
        SetTokenState(TokenState.SOLVED);
    }

    public TokenState GetTokenState()
    {
        return m_state;
    }
}
