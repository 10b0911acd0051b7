/// <summary>
/// Only units of the same camp as this unit pass this summon condition.
/// </summary>
public class Obstruction : Condition, ICanSummon
{
    #region override
    public override string getBattleDescription()
    {
        if (_componentContainer.camp == DCPlayer.Camp.Hero)
        {
            return DCLocalization.instance.Get("battleinfo_obstruction_player");
        }

        return DCLocalization.instance.Get("battleinfo_obstruction_enemy");
    }

    public override Category getCategory()
    {
        return Condition.Category.CanSummon;
    }

    /// <summary>
    /// Returns 100, one less than the weight CanSummonByTag returns.
    /// </summary>
    public override int getWeight()
    {
        return 100;
    }

    /// <summary>
    /// A null target never passes; otherwise the target must share this obstruction's camp.
    /// </summary>
    public bool canSummonOnTerrain(Chessman target)
    {
        if (target == null)
        {
            return false;
        }

        return _componentContainer.camp == target.camp;
    }

    /// <summary>
    /// The data-only check ignores the data and compares only the summoning camp with the
    /// obstruction's camp.
    /// </summary>
    public bool canSummonOnTerrain(ChessmanData data, DCPlayer.Camp camp)
    {
        return _componentContainer.camp == camp;
    }
    #endregion override
}
