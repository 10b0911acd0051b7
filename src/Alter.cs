/*
 * Turns enemy pieces into pieces of a configured type for this piece's camp when this piece enters
 * the battlefield. On its own DidEnterBattlefield event it runs a line query of length 3 from its
 * point. If the query returns null, globalFlow picks up to `amount` random living, non-elite
 * enemies from the whole board; otherwise lineFlow takes the enemies standing on the returned
 * points. In both flows createAlteredChessman builds every replacement off the board first, then
 * alterOne swaps each target for its replacement. getTipPoints exposes the same line query for tip
 * display.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Alter : ChessmanComponent, ISpecialTipAddon, IDidEnterBattlefield {
	
	
	/// <summary>
	/// Maximum number of enemies changed by the board-wide flow; the line flow changes every valid
	/// enemy on the line points. Overridable through the "amount" parameter.
	/// </summary>
	private int amount = 2;
	/// <summary>
	/// Chessman data id used to build the replacement pieces; overridable through the "alterId"
	/// parameter.
	/// </summary>
	private string alterId = "51";
	
	
	/// <summary>
	/// Builds one replacement per entry in targets, all from the same data id and for the given
	/// camp, returned in the same order so index i matches targets[i]. Only the count of targets is
	/// used here; their positions are applied later by alterOne.
	/// </summary>
	public static List<Chessman> createAlteredChessman(GamePlayManager gm, List<Chessman> targets, string id, DCPlayer.Camp camp) {
		
		ChessmanFactory factory = ChessmanFactory.instance;
		Chessman c;
		ChessmanData data = ResourceLoader.instance.getChessmanData(id);
		
		// adj position
		Vector3 outOfBattlePoint = new Vector3(10000f, 10000f);
		
		List<Chessman> alteredChessmen = new List<Chessman>();
		
		for (int i = 0; i < targets.Count; i++) {
			c = factory.createChessman(data, gm.bf.unitFolder, outOfBattlePoint, camp, null);
			// The replacement is made active here so it is ready once alterOne moves it into the
			// unit folder.
			NGUITools.SetActiveSelf(c.gameObject, true);
			alteredChessmen.Add(c);
		}
		
		return alteredChessmen;
	}
	
	
	/// <summary>
	/// Swap sequence for one target: the old piece plays its disappear animation and leaves, a
	/// firework effect appears at the position, and the replacement is placed there, added to the
	/// unit controller at targetPoint and marked as entered. The chest controller is then notified,
	/// a DidEnterBattlefield event is pushed with the replacement as sender, and the appear
	/// animation finishes the coroutine. The leave flow is awaited first so the target has left
	/// before its replacement is added at the same point.
	/// </summary>
	public static IEnumerator alterOne(GamePlayManager gm, Chessman c, 
		Vector3 targetPoint, Vector3 targetPosition, Chessman alteredChessman) {	
		
		c.attackingDepth();
		
		yield return gm.StartCoroutine(c.playSpriteFolderAnimation("chessman disappear", false));
		yield return gm.StartCoroutine(c.forceLeaveFlow());
		
		// fx
		GameObject fx = gm.resourcePool.getNextObject("firework blue");
		fx.placeIn(gm.bf.effectFolder, targetPosition);
		
		alteredChessman.gameObject.placeIn(gm.bf.unitFolder, targetPosition);
		
		gm.bf.unitController.tryAddUnit(alteredChessman, targetPoint);
		alteredChessman.didEnterBattlefield();
		
		yield return gm.bf.chestController.onChessmanEnterBattlefield(alteredChessman);
		
		// The pushed event lets other components react to the replacement entering. This includes
		// any DidEnterBattlefield component on the replacement itself, since its
		// didEnterBattlefield call comes first.
		Hashtable didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
		didEnterData["chessman"] = alteredChessman;
		
		gm.eventCenter.pushEvent(ChessmanComponent.Type.DidEnterBattlefield, alteredChessman, didEnterData);
		
		yield return gm.StartCoroutine(alteredChessman.playSpriteFolderAnimation("chessman appear", true));		
	}
	
	
	public override bool canBeDispelled() {
		return true;
	}
	
	
	public override string getAddonIconName() {
		return null;
	}
	
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_alter_title").Replace("{num}", amount.ToString());
	}
		
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_alter_desc")
			.Replace("{num}", amount.ToString());
	}
	
	
	public override ChessmanComponent.Type getComponentType() {
		return ChessmanComponent.Type.DidEnterBattlefield;
	}
	
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		
		// Parameters are optional; without them the defaults of 2 and "51" stay. int.Parse throws
		// on a non-numeric "amount".
		if (_componentData != null && _componentData.param != null) {
			var dic = _componentData.param;
			
			if (dic.ContainsKey("amount")) {
				amount = int.Parse(dic["amount"]);
			}
			
			if (dic.ContainsKey("alterId")) {
				alterId = dic["alterId"];
			}
		}
	}

	
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		
		Chessman c = e.sender as Chessman;
		
		// Reacts only to its own piece entering, and only while that piece is alive.
		if (c == _chessman && _chessman.hp > 0) {
			
			var gm = GamePlayManager.instance;
			
			yield return new WaitForSeconds(0.5f);
			List<Vector3> points = checkLines(gm, _chessman.point, null);
			
			// A null result from the line query, rather than an empty list, is what selects the
			// board-wide flow.
			if (points == null) {
				yield return StartCoroutine(globalFlow(gm));
			} else {
				yield return StartCoroutine(lineFlow(gm, points));
			}
		}
		
		yield return null;
	}
	
	
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
	}
	
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
	}
	
	
	/// <summary>
	/// Uses the same length-3 line query as the event handler, with masks passed through. Tips
	/// therefore show the points the line flow would use.
	/// </summary>
	public List<Vector3> getTipPoints(Vector3 fromPoint, List<Vector3> masks) {
		
		return checkLines(GamePlayManager.instance, fromPoint, masks);
	}
	
	
	private IEnumerator globalFlow(GamePlayManager gm) {

		List<Chessman> enemies = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp)
			.againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		
		// Walks backwards so RemoveAt does not shift entries that are still to be checked.
		for (int i = enemies.Count - 1; i >= 0; i--) {
			
			if (enemies[i].hp <= 0 || enemies[i].cm.isElite()) {
				enemies.RemoveAt(i);
				continue;
			}
		}
		
		if (enemies.Count == 0) {
			// fx
			GameObject fx = gm.resourcePool.getNextObject("magic aura runic blue");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0));
			yield return new WaitForSeconds(0.5f);
		} else {		
			List<Chessman> targets = new List<Chessman>(amount);
			
			// Draws without replacement: each pick is removed from enemies. With 5 candidates and
			// amount 2, two distinct enemies are chosen; with 1 candidate only one is chosen.
			while (enemies.Count > 0 && targets.Count < amount) {
				
				int index = Random.Range(0, enemies.Count);
				
				targets.Add(enemies[index] as Chessman);
				enemies.RemoveAt(index);
			}
			
			// create all chessman in hide place 
			List<Chessman> alteredChessmanList = createAlteredChessman(gm, targets, alterId, _chessman.camp);
			
			// fx
			GameObject fx = gm.resourcePool.getNextObject("magic aura runic blue");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0f));
			yield return new WaitForSeconds(0.7f);
			
			int lastIndex = targets.Count - 1;
			
			// Every target but the last is started without waiting, so the swaps run together. The
			// flow then waits only on the last one at lastIndex before posting a single position
			// change.
			for (int i = 0; i < targets.Count - 1; i++) {
				
				Chessman c = targets[i];
				Vector3 targetPosition = gm.bf.pointToLocalPosition(c.point, 0f);
				StartCoroutine(alterOne(gm, c, c.point, targetPosition, alteredChessmanList[i]));
			}
			
			
			Chessman chessman = targets[lastIndex];
			Vector3 tp = gm.bf.pointToLocalPosition(chessman.point, 0f);
			yield return StartCoroutine(alterOne(gm, chessman, chessman.point, tp, alteredChessmanList[lastIndex]));
			gm.bf.unitController.postUnitPositionChange();
		}
		
	}
	
	
	private IEnumerator lineFlow(GamePlayManager gm, List<Vector3> points) {
		
		// sort with distance
		points.Sort((Vector3 x, Vector3 y)=> {
			return (Vector3.Distance(_chessman.point, x)).CompareTo((Vector3.Distance(_chessman.point, y)));
		});
		
		List<Chessman> enemies = new List<Chessman>();
		
		for (int i = 0; i < points.Count; i++) {
			Chessman e;
			
			if (gm.bf.unitController.tryGetChessman(points[i], out e, 
				UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)) {
				
				// Keeps only living, non-elite enemies of this piece; allies and empty points on
				// the line are skipped.
				if (e.hp > 0 && _chessman.isEnemy(e) && e.cm.isElite() == false) {
					enemies.Add(e);
				}
			}
		}
		
		if (enemies.Count == 0) {
			// fx
			GameObject fx = gm.resourcePool.getNextObject("magic aura runic blue");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0));
			yield return new WaitForSeconds(0.5f);
		} else {
			// create all chessman in hide place 
			List<Chessman> alteredChessmanList = createAlteredChessman(gm, enemies, alterId, _chessman.camp);
			
			// fx
			GameObject fx = gm.resourcePool.getNextObject("magic aura runic blue");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0));
			yield return new WaitForSeconds(0.7f);
			
			float delay = 0.3f;
			float totalDelay = 0f;
			float minDistance = 0;
			
			var waitForDelay = new WaitForSeconds(delay);
			
			// The flow waits 0.3s each time an enemy is farther than any before it, so enemies at
			// equal distance start together. For example, distances 1, 1, 2 give a wait, no wait,
			// then a wait. totalDelay is accumulated but not read.
			for (int i = 0; i < enemies.Count; i++) {
				
				float d = Vector3.Distance(_chessman.point, enemies[i].point);
				
				if (d > minDistance) {
					minDistance = d;
					totalDelay += delay;
					yield return waitForDelay;
				}
				
				// Only the last enemy's swap is awaited, then unit positions are posted once.
				// Earlier swaps run concurrently.
				if (i == enemies.Count - 1) {
					yield return StartCoroutine(alterOne(gm, enemies[i], enemies[i].point, 
						gm.bf.pointToLocalPosition(enemies[i].point, 0f), alteredChessmanList[i]));
					gm.bf.unitController.postUnitPositionChange();	
				} else {
					StartCoroutine(alterOne(gm, enemies[i], enemies[i].point, 
						gm.bf.pointToLocalPosition(enemies[i].point, 0f), alteredChessmanList[i]));
				}
			}	
		}
		yield return null;
	}
	
	
	
	/// <summary>
	/// Builds the option table the line helper reads: a fixed length of 3 and an optional mask
	/// list, which may be null.
	/// </summary>
	private List<Vector3> checkLines(GamePlayManager gm, Vector3 fromPoint, List<Vector3> masks) {
		
		int length = 3;
		
		Hashtable d = new Hashtable();
		
		d.Add("length", length);
		d.Add("mask", masks);
		
		return PointMakeLine.getAllMatchPoints(gm, fromPoint, d);
	}
}
