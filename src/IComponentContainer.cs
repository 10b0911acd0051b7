/*
 * Holds chessman components and addons, tracking battle state, board point, camp, condition
 * manager and next addon id.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IComponentContainer {
	ChessmanComponent addComponent(ChessmanComponentData data, IAddonSender sender);
	List<T> getComponents<T>();
	List<IAddon> getAllAddons();
	bool removeComponent(ChessmanComponent component);
	
	bool inBattle{set; get;}
	Vector3 point{set; get;}
	DCPlayer.Camp camp {set; get;}
	ConditionManager cm{get;}
	int nextAddonId{get;}
}
