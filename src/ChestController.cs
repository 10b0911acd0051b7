using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The chests of the dungeon data on the board. A drop chest falls on an empty cell at the start
/// of the hero turn its id names; a special chest falls where its unit left. A hero unit that
/// reaches a chest takes it (got); a dungeon unit destroys it, and a destroyed chest can be
/// recovered to its cell.
/// </summary>
public class ChestController : DCBase {
	private DungeonData _dungeonData;
	private Dictionary<DungeonData.ChestData, Chest> _chests = new Dictionary<DungeonData.ChestData, Chest>();

	/// <summary>
	/// Chests already shown, from a saved battle, are put back on their cells.
	/// </summary>
	public void init(DungeonData dungeonData) {
		_dungeonData = dungeonData;
		foreach (Chest chest in _chests.Values) {
			GamePlayManager.instance.prefabCenter.hideObject(chest);
		}
		_chests.Clear();
		foreach (DungeonData.ChestData data in allChests()) {
			if (data.state == "showed" && !data.got) {
				showChest(data);
			}
		}
	}

	public IEnumerator dropChest(GamePlayManager gm) {
		if (_dungeonData == null || _dungeonData.dropChest == null) {
			yield break;
		}
		foreach (DungeonData.ChestData data in _dungeonData.dropChest) {
			if (data.state != "not_showed" || data.got || data.turnOfDrop() != gm.currentTurnNumber) {
				continue;
			}
			List<Vector3> cells = freeCells(gm);
			if (cells.Count == 0) {
				yield break;
			}
			data.point = cells[Random.Range(0, cells.Count)];
			yield return StartCoroutine(dropFlow(data));
		}
	}

	public IEnumerator getSpecialChest(DungeonData.ChestData chestData, Vector3 point) {
		chestData.point = point;
		yield return StartCoroutine(dropFlow(chestData));
	}

	public List<DungeonData.ChestData> getChestDataOnField() {
		return new List<DungeonData.ChestData>(_chests.Keys);
	}

	/// <summary>
	/// A unit entering a chest's cell takes it for the hero or destroys it for the dungeon.
	/// </summary>
	public IEnumerator onChessmanEnterBattlefield(Chessman chessman) {
		foreach (DungeonData.ChestData data in getChestDataOnField()) {
			if (data.point != chessman.point) {
				continue;
			}
			if (chessman.camp == DCPlayer.Camp.Hero) {
				yield return StartCoroutine(heroGetFlow(data, 0f));
			} else {
				yield return StartCoroutine(dungeonGetFlow(data));
			}
		}
	}

	public IEnumerator moveChestToChessman(Chessman chessman, DungeonData.ChestData chestData, float duration) {
		Chest chest;
		if (!_chests.TryGetValue(chestData, out chest)) {
			yield break;
		}
		GamePlayManager gm = GamePlayManager.instance;
		chestData.point = chessman.point;
		DCTweenPosition.Begin(chest.gameObject, duration, gm.bf.pointToLocalPosition(chessman.point, 0f));
		yield return new WaitForSeconds(duration);
	}

	public IEnumerator heroGetFlow(DungeonData.ChestData chestData, float duration) {
		GamePlayManager gm = GamePlayManager.instance;
		chestData.got = true;
		ChestLight light = gm.prefabCenter.getNextChestLight();
		light.transform.localPosition = gm.bf.pointToLocalPosition(chestData.point, 0f);
		NGUITools.PlaySound(gm.audioChestOpen);
		removeChest(chestData);
		yield return new WaitForSeconds(duration + 0.5f);
		gm.prefabCenter.hideObject(light);
	}

	public IEnumerator dungeonGetFlow(DungeonData.ChestData chestData) {
		GamePlayManager gm = GamePlayManager.instance;
		chestData.state = "destroyed";
		ChestExplosion explosion = gm.prefabCenter.getNextChestExplosion();
		explosion.transform.localPosition = gm.bf.pointToLocalPosition(chestData.point, 0f);
		removeChest(chestData);
		yield return new WaitForSeconds(0.5f);
		gm.prefabCenter.hideObject(explosion);
	}

	/// <summary>
	/// Destroyed chests come back on their cells; a cell a unit now holds goes to the hero if
	/// the unit is the hero's.
	/// </summary>
	public IEnumerator recoverDestroyChest(GamePlayManager gm) {
		foreach (DungeonData.ChestData data in allChests()) {
			if (data.state != "destroyed" || data.got) {
				continue;
			}
			yield return StartCoroutine(dropFlow(data));
			Chessman holder;
			if (gm.bf.unitController.tryGetChessman(data.point, out holder)) {
				yield return StartCoroutine(onChessmanEnterBattlefield(holder));
			}
		}
	}

	private IEnumerator dropFlow(DungeonData.ChestData data) {
		data.state = "drop_animation";
		Chest chest = showChest(data);
		chest.transform.localScale = Vector3.zero;
		DCTweenScale.Begin(chest.gameObject, 0.3f, Vector3.one);
		yield return new WaitForSeconds(0.3f);
		data.state = "showed";
	}

	private Chest showChest(DungeonData.ChestData data) {
		GamePlayManager gm = GamePlayManager.instance;
		Chest chest = gm.prefabCenter.getNextChest();
		chest.transform.localPosition = gm.bf.pointToLocalPosition(data.point, 0f);
		_chests[data] = chest;
		return chest;
	}

	private void removeChest(DungeonData.ChestData data) {
		Chest chest;
		if (_chests.TryGetValue(data, out chest)) {
			GamePlayManager.instance.prefabCenter.hideObject(chest);
			_chests.Remove(data);
		}
	}

	private List<Vector3> freeCells(GamePlayManager gm) {
		List<Vector3> cells = gm.bf.unitController.getEmptyPoints();
		foreach (DungeonData.ChestData data in _chests.Keys) {
			cells.Remove(data.point);
		}
		return cells;
	}

	private List<DungeonData.ChestData> allChests() {
		List<DungeonData.ChestData> list = new List<DungeonData.ChestData>();
		if (_dungeonData != null && _dungeonData.dropChest != null) {
			list.AddRange(_dungeonData.dropChest);
		}
		if (_dungeonData != null && _dungeonData.specialChest != null) {
			list.AddRange(_dungeonData.specialChest);
		}
		return list;
	}
}
