/*
 * Plays a chessman onto the battlefield as a summon: either the chessman itself or, when an "id"
 * param names a different chessman, a unit built from that chessman's data. Valid points come from
 * the unit controller's summon points, and the action is playable only when at least one exists.
 * On confirm it marks the chessman as played and runs the summon flow. Action-area previews are
 * built from the combat components of the unit that will appear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpMoveToBattlefield : ComponentImplement
{
    private ChessmanData chessmanData;
    private string summonId;

	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init(chessman, action, param);
        // Without an "id" param the chessman summons itself and chessmanData stays null, so the
        // summon flow receives null data.
        if (null != param && param.ContainsKey("id"))
        {   summonId = param["id"];}
        else
        {   summonId = _chessman.id;    }

        if (summonId != _chessman.id)
        {   chessmanData = ResourceLoader.instance.getChessmanData(summonId);   }
	}

    public override string getBattleTitle()
    {   return null;    }

    public override string getBattleDescription()
    {   return null;    }

    public override string getIconSpriteName()
    {   return null;    }

    public override int getActionSP()
    {   return -1;    }

    public override SkillIcon.SkillType getActionType()
    {   return SkillIcon.SkillType.Proactive;   }

    public override bool canDoAction()
    {   return (getValidPoints().Count > 0);    }

    public override List<Vector3> getValidPoints()
    {   return GamePlayManager.instance.bf.unitController.getValidSummonPoints(_chessman);   }

    /// <summary>
    /// Joins the areas of every combat component, using the list returned by the first component as
    /// the accumulator; returns null when there are no combats or the list is empty.
    /// </summary>
    public override List<Vector3> getActionArea(Vector3 fromPoint)
    {
        var combats = getCombats();
        if (null != combats)
        {   
            List<Vector3> area = null;
            for (var i = 0; i < combats.Count; ++i)
            {
                if (null == area)
                {   area = combats[i].getActionArea(fromPoint); }
                else
                {   area.AddRange(combats[i].getActionArea(fromPoint)); }
            }
            return area;
        }
        return null;
    }

    public override string descriptionForCannotPlayDialog()
    {   return DCLocalization.instance.Get("bf_no_space_to_summon");  }

    public override IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        var gm = GamePlayManager.instance;
        var player = gm.getPlayer(_chessman.camp);
        player.didPlayChessman(_chessman);
		yield return gm.StartCoroutine(gm.summonFlow.startSummonFlow(player, _chessman, chessmanData, placeOn));

        // When another unit was summoned, the played chessman's own object is deactivated
        // afterwards.
        if (_chessman.id != summonId)
        {   NGUITools.SetActiveSelf(_chessman.gameObject, false);    }
    }

    private List<IUnitCombat> getCombats()
    {
        if (_chessman.id == summonId)   
        {   return _chessman.getComponents<IUnitCombat>();     }

        // For another unit, the temp folder is cleared first, then each combat component in
        // chessmanData is added there by type name and initialized against this chessman, so its
        // area can be computed before the unit exists.
        _chessman.clearTempFolder();
        var components = chessmanData.getComponents<IUnitCombat>();
        if (null != components)
        {
            var combats = new List<IUnitCombat>(components.Count);
            for (var i = 0; i < components.Count; ++i)
            {
                var combat = _chessman.tempFolder.AddComponent(System.Type.GetType(components[i].name)) as ChessmanComponent;
                combat.onAddToChessman(_chessman, components[i], null);
                combats.Add(combat as IUnitCombat);
            }
            return combats;
        }
        return null;
    }
}
