/// <summary>
/// 標記某個物件可以再出手
/// </summary>
public interface ICanCombatAgain
{
	/// <summary>
	/// 是否可以再出手
	/// </summary>
	bool canCombatAgain();
}
