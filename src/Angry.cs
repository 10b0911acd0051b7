/// <summary>
/// Specializes Purgatory: power fills {num} in its localized texts, its own effect names replace
/// the base ones, and events run only while the chessman lives and its camp's player has played no
/// leader.
/// </summary>
public class Angry : Purgatory {

	public Angry() {
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_angry_title").Replace("{num}", this.power.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_angry_desc").Replace("{num}", this.power.ToString());
	}

	public override bool shouldExecuteEvent(GPEvent e) {
		GamePlayManager instance = GamePlayManager.instance;
		return (this._chessman.hp > 0.0 && !instance.getPlayer(this._chessman.camp).didPlayAnyLeader);
	}

	protected override string effectName {
		get {
			return "pl eletric 02";
		}
	}

	protected override string hitEffectName {
		get {
			return "pl eletric explosion 02";
		}
	}
}
