/// <summary>
/// Extends ProductionLine: after the base circular light wall summon flow, if any retinues exist,
/// it waits half a second and makes its own chessman take damage with the configured "self" power;
/// "self" also fills {self} in the base texts.
/// </summary>
public class BloodToSoul : ProductionLine {
	protected float self = 1f;

	public BloodToSoul() {
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);

		if ((this._componentData.param != null) && this._componentData.param.ContainsKey("self")) {
			// float.Parse throws on malformed text; without a "self" key the default of 1 remains.
			this.self = float.Parse(this._componentData.param["self"]);
		}
	}

	public override string getBattleTitle() {
		return base.getBattleTitle().Replace("{self}", this.self.ToString());
	}

	public override string getBattleDescription() {
		return base.getBattleDescription().Replace("{self}", this.self.ToString());
	}

	protected override System.Collections.IEnumerator circularLightWallSummonFlow(GamePlayManager gm) {
		yield return StartCoroutine(base.circularLightWallSummonFlow(gm));

		if (retinues.Count > 0) {
			yield return new UnityEngine.WaitForSeconds(0.5f);
			System.Collections.Hashtable damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, this._chessman);

			damageData["power"] = this.self;
			yield return StartCoroutine(this._chessman.takeDamage(null, damageData));
		}
	}
}
