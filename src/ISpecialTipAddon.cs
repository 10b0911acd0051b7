using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// multi point targeting
/// </summary>
public interface ISpecialTipAddon 
{
	/// <summary>
	/// Points within masks are to be left out of the tip points.
	/// </summary>
	List<Vector3> getTipPoints(Vector3 fromPoint, List<Vector3> masks);
}
