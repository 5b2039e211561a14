/*
 * Lists named animation positions for battle buttons, race cells and the start button.
 */
using UnityEngine;

public enum AnimationPositionType
{
    BattleButton,
    RaceCell,
    StartButton,
    BattleNitro,
    BattleAccel,
    BattleGreen,
    BattlDriftRight,
    BattlDriftLeft,
}
