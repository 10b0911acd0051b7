/*
 * Adds SP to its own chessman each time a stage starts for that chessman's camp. It listens for
 * StageStart only while active, and the amount comes from the optional param dictionary.
 */
using System.Collections;

/// <summary>
/// At the start of its camp's stage the leader gains amount SP, 1 unless the data gives another
/// value.
/// </summary>
public class GenerateSP : ChessmanComponent, IStageStart {
	private float amount = 1;

	protected override void initParam(System.Collections.Generic.Dictionary<string, string> param) {
		if (param != null && param.ContainsKey("amount")) {
			// A value such as "2.5" makes every matching stage start add 2.5 SP, and the same
			// number fills {num} in the title and description.
			amount = float.Parse(param["amount"]);
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_generate_sp_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_generate_sp_desc").Replace("{num}", amount.ToString());
	}

	protected override void _activate() {
		GamePlayManager.instance.eventCenter.register(Type.StageStart, this);
	}

	protected override void _deactivate() {
		GamePlayManager.instance.eventCenter.unregister(Type.StageStart, this);
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		// StageStart fires for every camp, so the camp in the event data filters out the other
		// side's stages.
		if ((DCPlayer.Camp)e.data["camp"] == _chessman.camp) {
			_chessman.sp += amount;
		}
		yield return null;
	}
}
