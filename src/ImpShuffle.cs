/*
 * Spends the caster's SP on a reshuffle of the hero's hand. canDoAction requires the hero's first
 * two hand slots to be filled. Every map point is a valid target, and the chosen point is ignored.
 * On confirm, a leader pays the cost and an aura plays at the caster for two seconds. The hero's
 * hand is then redrawn, and the coroutine polls each frame until the redraw callback sets
 * redrawOK.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpShuffle : ComponentImplement
{
	/// <summary>
	/// Written only by didDrawChessman and polled by onConfirmPoint; it is reset just before each
	/// redraw starts.
	/// </summary>
	private bool redrawOK = false;
	/// <summary>
	/// Defaults to 3 when param has no actionSP.
	/// </summary>
	private int costSP = 3;

	/// <see cref="ComponentImplement.init(Chessman, IChessmanAction, Dictionary{string, string})"/>
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);
		if (param != null && param.ContainsKey("actionSP"))
		{
			this.costSP = int.Parse(param["actionSP"]);
		}
	}

	/// <see cref="ComponentImplement.getBattleTitle()"/>
	public override string getBattleTitle ()
	{
		return DCLocalization.instance.Get("battleinfo_shuffle_title");
	}

	/// <see cref="ComponentImplement.getBattleDescription()"/>
	public override string getBattleDescription ()
	{
		return DCLocalization.instance.Get("battleinfo_shuffle_desc");
	}

	/// <see cref="ComponentImplement.descriptionForCannotPlayDialog()"/>
	public override string descriptionForCannotPlayDialog ()
	{
		return DCLocalization.instance.Get("bf_need_two_chesspieces_in_hand");
	}

	/// <see cref="ComponentImplement.getIconSpriteName()"/>
	public override string getIconSpriteName ()
	{
		return "action shuffle";
	}

	/// <see cref="ComponentImplement.getActionSP()"/>
	public override int getActionSP ()
	{
		return this.costSP;
	}

	/// <see cref="ComponentImplement.canDoAction()"/>
	public override bool canDoAction ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		// Reads the hero player's hand, whatever the caster's camp, and needs slots 0 and 1 both
		// non-null, matching the dialog text.
		return gm.hero.hand[0] != null && gm.hero.hand[1] != null;
	}

	/// <see cref="ComponentImplement.getValidPoints()"/>
	public override List<Vector3> getValidPoints ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		// Any point on the map is accepted because onConfirmPoint never uses placeOn.
		return gm.bf.unitController.getFullMapPoints();
	}

	/// <see cref="ComponentImplement.getActionArea(Vector3)"/>
	public override List<Vector3> getActionArea (Vector3 fromPoint)
	{
		return this.getValidPoints();
	}

	/// <see cref="ComponentImplement.onConfirmPoint(Vector3)"/>
	public override IEnumerator onConfirmPoint (Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;

		int cost = this.getActionSP();
		// cost points.
		if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
		{
			// Only a Leader pays, and only when the cost is positive.
			_chessman.sp -= cost;
		}

		GameObject fx = gm.resourcePool.getNextObject("magic aura c blue");
		fx.placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(_chessman));

		// The two-second pause lets the aura play before the hand changes.
		yield return new WaitForSeconds(2);

		// Wait until the hand is redrawn
		redrawOK = false;

		gm.hero.redrawFullChessman(gm, didDrawChessman, true);
		// The do-while yields at least one frame even if the callback already fired inside
		// redrawFullChessman; otherwise it waits until didDrawChessman runs.
		do {
			yield return null;
		} while(!redrawOK);
	}

	#region Private methods
	private void didDrawChessman ()
	{
		redrawOK = true;
	}
	#endregion
}
