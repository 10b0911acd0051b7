
/// <summary>
/// Exposes one UnitController.CapabilityFilterLevel value from whatever implements it.
/// </summary>
public interface ICapabilityFilter {
	UnitController.CapabilityFilterLevel getCapabilityFilter();
}
