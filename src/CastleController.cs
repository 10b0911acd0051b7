using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The castles on the board by point. At each turn start every castle notes who holds it; at
/// the end of the battle each castle held deals its keep score to the other camp, and each
/// castle lost since the turn start costs its holder the lose score. As the enchantments do,
/// a castle is held by the unit on its point: from when it is added, and again after each move.
/// </summary>
public class CastleController : DCBase {
	private Dictionary<Vector3, GamePlayCastle> _castles = new Dictionary<Vector3, GamePlayCastle>();

	private void OnEnable() {
		Quaritix.NotificationCenter.DefaultCenter().onNotification("on unit position change", null, onUnitPositionChange);
	}

	private void OnDestroy() {
		Quaritix.NotificationCenter.DefaultCenter().offNotification("on unit position change", onUnitPositionChange);
	}

	/// <summary>
	/// A castle whose point a unit left is released, one a unit moved onto is taken.
	/// </summary>
	private bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo) {
		GamePlayManager gm = GamePlayManager.instance;
		foreach (KeyValuePair<Vector3, GamePlayCastle> pair in _castles) {
			Chessman target;
			if (gm.bf.unitController.tryGetChessman(pair.Key, out target)) {
				pair.Value.taken(target);
			} else if (pair.Value.takenBy != null) {
				pair.Value.release();
			}
		}
		return true;
	}

	/// <summary>
	/// False when the point already has a castle; a unit on the point holds the castle added.
	/// </summary>
	public bool tryAddCastle(GamePlayCastle castle, Vector3 point) {
		if (_castles.ContainsKey(point)) {
			return false;
		}
		_castles.Add(point, castle);
		Chessman target;
		if (GamePlayManager.instance.bf.unitController.tryGetChessman(point, out target)) {
			castle.taken(target);
		}
		return true;
	}

	public bool tryGetCastle(Vector3 point, out GamePlayCastle castle) {
		return _castles.TryGetValue(point, out castle);
	}

	public List<GamePlayCastle> getCastles() {
		return new List<GamePlayCastle>(_castles.Values);
	}

	public void turnStart() {
		foreach (GamePlayCastle castle in _castles.Values) {
			castle.saveHolderCamp();
		}
	}

	/// <summary>
	/// One morale hit a castle and camp: "p" sprites hit the hero, "e" sprites the dungeon.
	/// </summary>
	public List<MoraleData> getKeepScore() {
		List<MoraleData> list = new List<MoraleData>();
		foreach (GamePlayCastle castle in _castles.Values) {
			addMorale(list, castle, DCPlayer.Camp.Dungeon, castle.getHeroKeepScore(), "1");
			addMorale(list, castle, DCPlayer.Camp.Hero, castle.getDungeonKeepScore(), "1");
			float[] loseScore = castle.getLoseScore();
			if (loseScore != null) {
				addMorale(list, castle, DCPlayer.Camp.Hero, loseScore[0], "2");
				addMorale(list, castle, DCPlayer.Camp.Dungeon, loseScore[1], "2");
			}
		}
		return list;
	}

	private void addMorale(List<MoraleData> list, GamePlayCastle castle, DCPlayer.Camp targetCamp, float hitHp, string size) {
		if (hitHp <= 0) {
			return;
		}
		MoraleData data = new MoraleData();
		data.targetCamp = targetCamp;
		data.hitHp = hitHp;
		data.spriteStyle = (targetCamp == DCPlayer.Camp.Hero ? "p" : "e") + size;
		data.fromPoint = castle.point;
		list.Add(data);
	}

	public void clearCastles() {
		GamePlayManager gm = GamePlayManager.instance;
		foreach (GamePlayCastle castle in _castles.Values) {
			gm.prefabCenter.hideObject(castle);
		}
		_castles.Clear();
	}
}
