/// <summary>
/// Supplies one integer offset that implementers contribute to battle order.
/// </summary>
public interface IModifyBattleOrder
{
	int getOrderOffset();
}
