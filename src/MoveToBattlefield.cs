/*
 * Self-move action that always uses an implement of type ImpMoveToBattlefield instead of one named
 * in the parameters, and shows no battle title or description.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// This is an action for self-move.
/// </summary>
public class MoveToBattlefield : ActionOnPoint
{
    // MARK: - IChessmanAction

    public override string getBattleTitle()
    {
        return null;
    }

    public override string getBattleDescription()
    {
        return null;
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        // Skips the base onAddToChessman and sets _chessman and _componentData itself; a null
        // param map simply skips 'ultimate' and 'param'.
        _chessman = chessman;
        _componentData = data as ChessmanComponentData;
        _implement = ScriptableObject.CreateInstance("ImpMoveToBattlefield") as ComponentImplement;

        if (_componentData.param != null && _componentData.param.ContainsKey("ultimate"))
        {
            _isUltimate = bool.Parse(_componentData.param["ultimate"]);
        }

        Dictionary<string, string> skillParam = null;
        if (_componentData.param != null && _componentData.param.ContainsKey("param"))
        {
            skillParam = JsonReader.Deserialize<Dictionary<string, string>>(_componentData.param["param"]);
        }
        _implement.init(chessman, this, skillParam);
    }
}
