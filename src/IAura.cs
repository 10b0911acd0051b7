using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// implement this interface to function as a Aura
/// </summary>

public interface IAura
{
	/// <summary>
	/// Returns a bool to the notifier after a unit position change; moreInfo carries the
	/// notification's extra data.
	/// </summary>
	bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo);
}
