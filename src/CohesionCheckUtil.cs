/*
 * Measures how connected the flippable tokens of a generated grid are. ComputeCohesiveBonds runs a
 * depth-first flood fill through the left, top, right and bottom links. LookForCohesiveBonds and
 * CheckBond call each other for this walk and share one list of visited tokens, and the method
 * returns how many tokens were reached. CheckNeighbourhoodBond is a separate, non-recursive test
 * over a single token's neighbourhoodBig list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CohesionCheckUtil
{
    /// <summary>
    /// Side of a token that leads back to the token it was reached from; NONE marks the starting
    /// token, which has no such side.
    /// </summary>
    private enum BondingSide
    {
        NONE,
        LEFT,
        TOP,
        RIGHT,
        BOTTOM
    }

    /// <summary>
    /// The count includes startToken itself even when it is not flippable, so a start with no
    /// flippable neighbours gives 1. Recursion depth grows with the size of the connected region.
    /// </summary>
    public int ComputeCohesiveBonds(LevelGenerationToken startToken)
    {
        List<LevelGenerationToken> cohesiveBonds = new List<LevelGenerationToken>();
        LookForCohesiveBonds(startToken, BondingSide.NONE, cohesiveBonds);
        return cohesiveBonds.Count;
    }

    /// <summary>
    /// The token is added before any neighbour is visited, so CheckBond's Contains test stops the
    /// walk from looping. Only flippable neighbours are followed, and the side the walk came from
    /// is skipped.
    /// </summary>
    private void LookForCohesiveBonds(LevelGenerationToken token, BondingSide bondingSide, List<LevelGenerationToken> cohesiveBonds)
    {
        cohesiveBonds.Add(token);

        if (token.leftNeighbour != null && token.leftNeighbour.IsFlippable())
        {
            if (bondingSide != BondingSide.LEFT)
            {
                CheckBond(token, token.leftNeighbour, cohesiveBonds);
            }
        }

        if (token.topNeighbour != null && token.topNeighbour.IsFlippable())
        {
            if (bondingSide != BondingSide.TOP)
            {
                CheckBond(token, token.topNeighbour, cohesiveBonds);
            }
        }

        if (token.rightNeighbour != null && token.rightNeighbour.IsFlippable())
        {
            if (bondingSide != BondingSide.RIGHT)
            {
                CheckBond(token, token.rightNeighbour, cohesiveBonds);
            }
        }

        if (token.bottomNeighbour != null && token.bottomNeighbour.IsFlippable())
        {
            if (bondingSide != BondingSide.BOTTOM)
            {
                CheckBond(token, token.bottomNeighbour, cohesiveBonds);
            }
        }
    }

    private void CheckBond(LevelGenerationToken source, LevelGenerationToken target, List<LevelGenerationToken> cohesiveBonds)
    {
        if (!cohesiveBonds.Contains(target))
        {
            // Mirrors the link. If target is source's left neighbour, source sits on target's
            // right, so RIGHT is passed and the walk from target does not step straight back to
            // source.
            BondingSide side = BondingSide.NONE;
            if(source.leftNeighbour == target)
            {
                side = BondingSide.RIGHT;
            }
            else if(source.topNeighbour == target)
            {
                side = BondingSide.BOTTOM;
            }
            else if(source.rightNeighbour == target)
            {
                side = BondingSide.LEFT;
            }
            else if(source.bottomNeighbour == target)
            {
                side = BondingSide.TOP;
            }
            LookForCohesiveBonds(target, side, cohesiveBonds);
        }
    }

    /// <summary>
    /// True when each flippable token in neighbourhoodBig is in the neighbourhoodSmall of at least
    /// one other flippable token in that list. With no flippables, 0 equals 0 and it returns true.
    /// With flippables A and B linked to each other but C linked to neither, bondings is 2 against
    /// a flippableCount of 3, so it returns false.
    /// </summary>
    public bool CheckNeighbourhoodBond(LevelGenerationToken token)
    {
        int flippableCount = 0;
        int bondings = 0;
        for(int i = 0; i < token.neighbourhoodBig.Count; i++)
        {
            if (token.neighbourhoodBig[i].IsFlippable())
            {
                flippableCount++;
                LevelGenerationToken bondingTarget = token.neighbourhoodBig[i];
                for (int j = 0; j < token.neighbourhoodBig.Count; j++)
                {
                    if(token.neighbourhoodBig[j] != bondingTarget && token.neighbourhoodBig[j].IsFlippable() && token.neighbourhoodBig[j].neighbourhoodSmall.Contains(bondingTarget))
                    {
                        bondings++;
                        break;
                    }
                }
            }
        }

        return bondings == flippableCount;
    }
}
