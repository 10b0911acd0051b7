using System.Collections.Generic;

/// <summary>
/// Collects sacrificed units; addOblation returns false when the oblation is refused.
/// </summary>
public interface ISacrificeAction
{
    // Get oblation's amount.
	int getOblationAmount();
    // Get oblation list.
	List<Chessman> getSacrificeList();
    /// Add given oblation if any given condition are match(eg. oblation count fully , trying to add elites...)
    bool addOblation(Chessman oblation);
    // Remove given oblation if it exists.
	void removeOblation(Chessman oblation);
}
