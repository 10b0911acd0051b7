/*
 * Supplies the list of selectable points as Vector3 board positions.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISelectActionImplement {
	List<Vector3> getSelectablePoints();
}
