using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Same no-op placeholder as ItemActionOnBattlefield: it can never be played and ignores every
/// step.
/// </summary>
public class ItemActionOnPoint : ChessmanComponent, IChessmanAction
{
    /// <summary>
    /// Get the sprite name of action icon.
    /// </summary>
    public string iconSpriteName()
    {
        return null;
    }

    /// <summary>
    /// SP required.
    /// </summary>
    public int actionSP()
    {
        return 0;
    }

    /// <summary>
    /// Whether it is a proactive action or passive.
    /// </summary>
    public SkillIcon.SkillType skillType()
    {
        return SkillIcon.SkillType.Proactive;
    }

    /// <summary>
    /// Currently, the component can play or not.
    /// It will be used to determine the skill icon is active or not.
    /// e.g. In a battle, the chessman cannot play if its sp is 0.
    /// </summary>
    public bool canPlay()
    {
        return false;
    }

    /// <summary>
    /// Check if this is an ultimate skill.
    /// </summary>
    public bool isUltimate()
    {
        return false;
    }

    /// <summary>
    /// The title in dungeon skill result UI.
    /// </summary>
    public string getDungeonSkillTitle()
    {
        return null;
    }

    public void onEnterStep(Step sender)
    {

    }

    public void onLeaveStep(Step nextStep)
    {

    }

    public void onQuitStep()
    {

    }

    public IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        yield return null;
    }

    /// <summary>
    /// Get the valid points to perform this action.
    /// </summary>
    public List<Vector3> getValidPoints()
    {
        return null;
    }
}
