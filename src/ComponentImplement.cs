using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ComponentImplement is a part of chessman action component.
///
/// Usage:
/// [1] Create a script that inherits from ComponentImplement(in this file).
/// [2] Override necessary functions.
///
/// Note:
/// [1] If implement needs some params, create a dictionary:
///     "name":"ImpMeleeAttackMultipleTargets",
///     "param":{
///         "attackPattern":"lr",
///         "attackRange":"1",
///         "firstOnly":false,
///         "chance":"100",
///         "factor":"100"
///     }
///    and then read the dictionary in init(chessman, action, param);
/// </summary>
public class ComponentImplement : DCScriptBase, IComponentImplement
{
// MARK: IComponent Object

    /// <summary>
    /// Override this function.
    /// The first function called in this class.
    /// </summary>
    public virtual void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        _chessman = chessman;
        _action = action;
    }

    // IComponentImplement Object
    /// <summary>
    /// Override this function.
    /// The battle title of this action. Must has value if this is a skill action.
    /// </summary>
    public virtual string getBattleTitle()
    {
        return null;
    }

    /// <summary>
    /// Override this function.
    /// The battle description of this action.
    /// </summary>
    public virtual string getBattleDescription()
    {
        return null;
    }

    /// <summary>
    /// Override this function.
    /// Get sprite name of icon. Return null if this is not a skill action.
    /// </summary>
    public virtual string getIconSpriteName()
    {
        return null;
    }

    /// <summary>
    /// Override this function.
    /// Get SP of action.
    /// </summary>
    public virtual int getActionSP()
    {
        // -1 marks an SP value that has not been overridden.
        return -1;
    }

    /// <summary>
    /// Override this function.
    /// Get type of action. Could be: Proactive and Passive.
    /// </summary>
    public virtual SkillIcon.SkillType getActionType()
    {
        return SkillIcon.SkillType.Proactive;
    }

    /// <summary>
    /// Override this function.
    /// Check if this action can be done.
    /// </summary>
    public virtual bool canDoAction()
    {
        // Defaults to false, so an implement that does not override this can never be played.
        return false;
    }

    /// <summary>
    /// Override this function.
    /// Result point array of valid points.
    /// </summary>
    public virtual List<Vector3> getValidPoints()
    {
        return null;
    }

    /// <summary>
    /// Override this function.
    /// Result point array of action area.
    /// </summary>
    public virtual List<Vector3> getActionArea(Vector3 fromPoint)
    {
        return null;
    }

    /// <summary>
    /// Override this function.
    /// Pass the description of why this action can not be done.
    /// It is usually because the action doesn't meet some certainly conditions.
    /// </summary>
    public virtual string descriptionForCannotPlayDialog()
    {
       return string.Empty;
    }

    /// <summary>
    /// When player choose a point, this function will be called.
    /// Most Action's core code is in this function.
    /// </summary>
    public virtual IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        yield return null;
    }

// MARK: -  own function

    public bool isSkillAction()
    {
        // Only proactive actions of leader pieces count as skill actions; these raise the
        // OnLeaderSkill event.
        if (_chessman.type == Chessman.ChessmanType.Leader &&
            getActionType() == SkillIcon.SkillType.Proactive)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears references so a destroyed implement does not keep the chessman alive. The new keyword
    /// hides, rather than overrides, any base OnDestroy.
    /// </summary>
    protected new void OnDestroy()
    {
        _chessman = null;
        _action = null;
    }

// MARK: -  private members

    protected Chessman _chessman = null;
    protected IChessmanAction _action = null;
}
