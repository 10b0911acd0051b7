/*
 * Builds a dungeon hero skill order from game state and string parameters.
 */
using UnityEngine;

public interface ISkillOrder {
	DungeonHeroBehaviorController.SkillOrder getSkillOrder(GamePlayManager gm, System.Collections.Generic.Dictionary<string, string> param);
}
