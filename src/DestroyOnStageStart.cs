/*
 * Enchantment component that counts stage starts and destroys its enchantment when its remaining
 * life runs out. Setup reads an optional camp and lifeTurn from the parameters, activation
 * registers it for StageStart events, and each matching event decrements lifeTurn, destroying the
 * container with animation once it reaches zero. The battle description shows either a plain
 * stage-start notice or the turn number of removal.
 */
using System.Collections;
using UnityEngine;

public class DestroyOnStageStart : ChessmanComponent, IStageStart
{
    protected DCPlayer.Camp camp;
    /// <summary>
    /// Default 1: the first matching stage start removes the enchantment.
    /// </summary>
    protected int lifeTurn = 1;

    public override void onAddToContainer(IComponentContainer componentContainer, object data, IAddonSender sender)
    {
        base.onAddToContainer(componentContainer, data, sender);

        // The owner's camp is the default; a "camp" parameter, parsed case-insensitively,
        // overrides it.
        camp = _componentContainer.camp;

        if (_componentData.param != null)
        {
            if (_componentData.param.ContainsKey("camp"))
            {
                camp = (DCPlayer.Camp)System.Enum.Parse(typeof(DCPlayer.Camp), _componentData.param["camp"], true);
            }
            if (_componentData.param.ContainsKey("lifeTurn"))
            {
                lifeTurn = int.Parse(_componentData.param["lifeTurn"]);
            }
        }
    }

    #region override
    public override string getBattleDescription()
    {
        if (lifeTurn <= 1)
        {
            if (camp == DCPlayer.Camp.Hero)
            {
                return DCLocalization.instance.Get("enchantment_destroy_stage_start_player");
            }
            return DCLocalization.instance.Get("enchantment_destroy_stage_start_enemy");
        }

        // Remaining life is added to the current turn to show when removal happens, e.g. turn 4
        // with lifeTurn 2 shows turn 6.
        int currentTurn = GamePlayManager.instance.currentTurnNumber;
        string turn = (currentTurn + lifeTurn).ToString();
        if (camp == DCPlayer.Camp.Hero)
        {
            return DCLocalization.instance.Get("enchantment_destroy_turn_player").Replace("{turn}", turn);
        }
        return DCLocalization.instance.Get("enchantment_destroy_turn_enemy").Replace("{turn}", turn);
    }

    protected override void _activate()
    {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.StageStart, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.StageStart, this);
    }

    public override bool shouldExecuteEvent(GPEvent e)
    {
        var eventCamp = (DCPlayer.Camp)e.data["camp"];
        // A Neutral component reacts only to Dungeon stage starts; any other camp reacts only to
        // events carrying its own camp.
        if (camp == DCPlayer.Camp.Neutral)
        {
            return eventCamp == DCPlayer.Camp.Dungeon;
        }
        return eventCamp == camp;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        lifeTurn--;

        if (lifeTurn <= 0)
        {
            GamePlayManager gm = GamePlayManager.instance;
            // The container is expected to be an Enchantment; the as cast gives null for anything
            // else.
            Enchantment enchantment = _componentContainer as Enchantment;
            gm.bf.enchantmentController.destroyEnchantmentWithAnimation(enchantment);
        }

        yield return null;
    }
    #endregion override
}
