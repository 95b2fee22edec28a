/*
 * Asset describing a scripted tutorial board, created from the editor's asset menu: grid size,
 * starting token states, arrow target cells, and the cells and turns used for the freeze, teleport
 * and lightning steps.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Tutorial_Level_XX", menuName = "Tutorial Level", order = 1)]
public class TutorialLevel : ScriptableObject
{
    public int cols;
    public int rows;
    public List<TokenState> tokens;
    public List<int> arrowTargetIndices;

    public int freezeTargetIndexFirst;
    public int freezeTurnIndexFirst;

    public int freezeTargetIndexSecond;
    public int freezeTargetIndexThird;
    public int freezeTurnIndexSecond;

    public int teleportOriginIndex;
    public int teleportTargetIndex;
    public int teleportTurnIndex;
    
    public int lightningTargetIndex1;
    public int lightningTargetIndex2;
}
