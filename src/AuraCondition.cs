/// <summary>
/// A condition an aura puts on the units in its range. The aura takes it away again when a unit
/// leaves the range, so nothing else can dispel it.
/// </summary>
public class AuraCondition : Condition {
	public AuraCondition() : base() {
	}

	public override bool canBeDispelled() {
		return false;
	}
}
