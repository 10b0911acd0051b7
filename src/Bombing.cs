/// <summary>
/// On BattleStart a living chessman lobs amount shells, one per second, at random cells outside its
/// own 3x3 neighbourhood. Each shell flies for a distance-based time, then damages the chessman on
/// the landing cell and, 0.3 seconds later, the living chessmen near it.
/// </summary>
public class Bombing : ChessmanComponent, IBattleStart {
	private int amount = 3;
	private float damage = 1f;

	public Bombing() {
	}

	public override string getBattleTitle() {
		DCLocalization instance = DCLocalization.instance;
		return instance.Get("battleinfo_bombing_title").Replace("{num}", this.amount.ToString());
	}

	public override string getBattleDescription() {
		DCLocalization instance = DCLocalization.instance;
		return instance.Get("battleinfo_bombing_desc").Replace("{num}", this.amount.ToString()).Replace("{damage}", this.damage.ToString());
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);

		if (this._componentData.param != null) {
			if (this._componentData.param.ContainsKey("amount")) {
				// int.Parse and float.Parse throw on malformed text; absent keys keep the defaults
				// of 3 shells and 1 damage.
				this.amount = int.Parse(this._componentData.param["amount"]);
			}
			if (this._componentData.param.ContainsKey("damage")) {
				this.damage = float.Parse(this._componentData.param["damage"]);
			}
		}
	}

	protected override void _activate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}

	protected override void _deactivate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}

	public override System.Collections.IEnumerator onReceiveEvent(GPEvent e) {
		if (this._chessman.hp > 0.0) {
			GamePlayManager gm = GamePlayManager.instance;
			yield return StartCoroutine(this.performShotBombs(gm));
		}
		yield return null;
	}

	private System.Collections.IEnumerator performShotBombs(GamePlayManager gm) {
		System.Collections.Generic.List<UnityEngine.Vector3> validPoints = getValidPoints(gm, this._chessman.point);
		int i = 0;
		UnityEngine.WaitForSeconds delay = new UnityEngine.WaitForSeconds(1f);
		UnityEngine.Vector3 fromPosition = gm.bf.pointToLocalPosition(this._chessman.point);
		float speed = 480.0f;
		float duration = 0.5f;
		// Each landing coroutine starts without being awaited, so hits from earlier shells overlap
		// later launches; cells are drawn with replacement and may repeat.
		while (i < this.amount) {
			// The list always holds at least 16 cells, since at most 9 of the 25 are excluded, so
			// an index is always available.
			UnityEngine.Vector3 toPoint = validPoints[UnityEngine.Random.Range(0, validPoints.Count)];
			UnityEngine.Vector3 toPosition = gm.bf.pointToLocalPosition(toPoint);
			// Flight time is distance over 480 units per second; 240 units apart gives 0.5
			// seconds.
			duration = UnityEngine.Vector3.Distance(fromPosition, toPosition) / speed;

			UnityEngine.GameObject shell = gm.resourcePool.getNextObject("shell");
			shell.placeIn(gm.bf.effectFolder, fromPosition);
			shell.transform.localScale = UnityEngine.Vector3.one * 0.3f;

			TweenScale tweenScale = DCTweenScale.Begin(shell, duration, UnityEngine.Vector3.one);
			// Scale runs 0.3 at launch, 1 at mid-flight and 0.3 again on landing.
			tweenScale.animationCurve = new UnityEngine.AnimationCurve(
																	   new UnityEngine.Keyframe(0f, 0.3f, 1f, 1f),
																	   new UnityEngine.Keyframe(0.5f, 1f, 0f, 0f),
																	   new UnityEngine.Keyframe(1f, 0.3f, -1.5f, -1f)
																	  );

			DCTweenPosition.Begin(shell, duration, toPosition);
			StartCoroutine(this.performHitFlow(gm, toPoint, toPosition, shell, duration));
			yield return delay;
			i++;
		}
		// duration holds the last shell's flight time, so this waits until that shell lands; its
		// hit coroutine still runs 1.3 seconds more.
		yield return new UnityEngine.WaitForSeconds(duration);
	}

	/// <summary>
	/// Returns every cell of the 5x5 board whose x or y differs from fromPoint by more than 1,
	/// which is every cell outside the 3x3 block around it. From (2,2) only the 16 edge cells
	/// remain; from the corner (0,0), 21 remain.
	/// </summary>
	public static System.Collections.Generic.List<UnityEngine.Vector3> getValidPoints(GamePlayManager gm, UnityEngine.Vector3 fromPoint) {
		System.Collections.Generic.List<UnityEngine.Vector3> points = new System.Collections.Generic.List<UnityEngine.Vector3>(25);
		for (int x = 0; x < 5; ++x) {
			for (int y = 0; y < 5; ++y) {
				if (UnityEngine.Mathf.Abs(fromPoint.x - x) > 1f || UnityEngine.Mathf.Abs(fromPoint.y - y) > 1f) {
					points.Add(new UnityEngine.Vector3(x, y));
				}
			}
		}
		return points;
	}

	private System.Collections.IEnumerator performHitFlow(GamePlayManager gm, UnityEngine.Vector3 toPoint, UnityEngine.Vector3 toPosition, UnityEngine.GameObject bomb, float duration) {
		yield return new UnityEngine.WaitForSeconds(duration);
		NGUITools.SetActiveSelf(bomb, false);

		UnityEngine.GameObject fx = gm.resourcePool.getNextObject("landing03");
		fx.placeIn(gm.bf.effectFolder, toPosition);

		Chessman firstTarget = null;
		gm.bf.unitController.tryGetChessman(toPoint, out firstTarget);

		System.Collections.Generic.List<Chessman> nearList = gm.bf.unitController.getNearChessman(toPoint, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		nearList = gm.bf.unitController.filterZeroHp(nearList);
		// The landing-cell chessman is hit first and the neighbours 0.3 seconds later; both were
		// looked up before any damage.
		if (firstTarget != null && firstTarget.hp > 0.0) {
			this.hitTarget(gm, firstTarget, toPosition);
		}
		yield return new UnityEngine.WaitForSeconds(0.3f);

		for (int i = 0; i < nearList.Count; i++) {
			this.hitTarget(gm, nearList[i], toPosition);
		}
		yield return new UnityEngine.WaitForSeconds(1f);
	}

	private void hitTarget(GamePlayManager gm, Chessman target, UnityEngine.Vector3 fromPosition) {
		System.Collections.Hashtable damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, target);
		damageData["power"] = this.damage;
		// takeDamage is started without waiting, so hits on several targets run together; the
		// landing position is passed as the source position.
		StartCoroutine(target.takeDamage(fromPosition, damageData));
	}
}
