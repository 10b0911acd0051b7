using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The castles on the board by point. At each turn start every castle notes who holds it; at
/// the end of the battle each castle held deals its keep score to the other camp, and each
/// castle lost since the turn start costs its holder the lose score. A unit takes a castle when it
/// enters on it or is moved onto it, and leaves it when it goes or is moved off.
/// </summary>
public class CastleController : DCBase {
	private Dictionary<Vector3, GamePlayCastle> _castles = new Dictionary<Vector3, GamePlayCastle>();

	void OnEnable() {
		Quaritix.NotificationCenter.DefaultCenter().onNotification("on unit position change", null, onUnitPositionChange);
	}

	void OnDisable() {
		Quaritix.NotificationCenter.DefaultCenter().offNotification("on unit position change", onUnitPositionChange);
	}

	/// <summary>
	/// Every move posts this; each castle then goes to the unit standing on it, if any.
	/// </summary>
	bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> info) {
		UnitController unitController = GamePlayManager.instance.bf.unitController;
		foreach (KeyValuePair<Vector3, GamePlayCastle> pair in _castles) {
			Chessman holder;
			if (unitController.tryGetChessman(pair.Key, out holder)) {
				pair.Value.taken(holder);
			} else if (pair.Value.takenBy != null) {
				pair.Value.release();
			}
		}
		return true;
	}

	/// <summary>
	/// False when the point already has a castle.
	/// </summary>
	public bool tryAddCastle(GamePlayCastle castle, Vector3 point) {
		if (_castles.ContainsKey(point)) {
			return false;
		}
		_castles.Add(point, castle);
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
