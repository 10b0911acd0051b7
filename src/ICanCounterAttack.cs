/// <summary>
/// Single boolean query reporting whether the implementer can counter attack.
/// </summary>
public interface ICanCounterAttack {
	 bool canCounterAttack();
}
