/// <summary>
/// 敵對陣營過濾器
/// </summary>
public interface IEnemyFilter
{
    /// <summary>
    /// 是否可以成為敵對陣營的目標
    /// </summary>
    bool canBeCombatTarget(Chessman target);
}
