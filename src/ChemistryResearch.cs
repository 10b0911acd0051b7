/*
 * Grants its chessman a stat bonus when another chessman dies carrying an addon from a fixed list.
 * Activation registers for DidDie events and deactivation unregisters. onReceiveEvent filters each
 * death through checkTarget. A match runs perform, which plays three effects and then adds
 * ExtraPower and ExtraHp conditions sized by amount, the same number shown in the title and
 * description.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChemistryResearch : ChessmanComponent, IDidDie
{
	private float amount = 1;
	private string[] targetAddons = { "Detonation", "Miasma" };

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_chemistry_research_title").Replace("{num}", amount.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_chemistry_research_desc").Replace("{num}", amount.ToString());
	}
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);

		if (_componentData.param != null)
		{
			if (_componentData.param.ContainsKey("amount")) amount = float.Parse(_componentData.param["amount"]);
		}
	}
	
	protected override void _activate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidDie, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidDie, this);
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		Chessman c = e.sender as Chessman;
		// Ignores the chessman's own death, and any death while this chessman has no HP left, so a
		// holder that is already dead gains nothing.
		if (c != _chessman && _chessman.hp > 0 && checkTarget(c))
		{
			yield return StartCoroutine(perform(GamePlayManager.instance));
		}
		
		yield return null;
	}

	private bool checkTarget(Chessman c)
	{
		List<IAddon> addons = c.getAllAddons();
		if (addons == null) return false;

		for (int i = 0; i < addons.Count; ++i)
		{
			// Compares the full runtime type name, namespace included, so only exact matches
			// count; one matching addon is enough.
			string addonName = addons[i].GetType().ToString();
			if (System.Array.IndexOf(targetAddons, addonName) >= 0)
			{
				return true;
			}
		}

		return false;
	}

	private IEnumerator perform(GamePlayManager gm)
	{
		ConditionData extraPowerData = new ConditionData();
		extraPowerData.name = "ExtraPower";
		extraPowerData.param = new Dictionary<string, string>();
		extraPowerData.param["additionPower"] = amount.ToString();

		ConditionData extraHpData = new ConditionData();
		extraHpData.name = "ExtraHp";
		extraHpData.param = new Dictionary<string, string>();
		extraHpData.param["additionMaxHp"] = amount.ToString();

		WaitForSeconds wait = new WaitForSeconds(0.5f);
		// Places two hit lights on opposite diagonals of the tile: a tile at local (100, 200)
		// gives (132, 232) and (68, 168).
		Vector3 effectOffset = new Vector3(32, 32);

		Vector3 p1 = gm.bf.pointToLocalPosition(_chessman.point);
		Vector3 p2 = p1 - effectOffset;
		p1 += effectOffset;

		GameObject fx1 = gm.resourcePool.getNextObject("hit light");
		fx1.placeIn(gm.bf.effectFolder, p1);

		yield return wait;

		GameObject fx2 = gm.resourcePool.getNextObject("hit light");
		fx2.placeIn(gm.bf.effectFolder, p2);

		yield return wait;

		GameObject firework = gm.resourcePool.getNextObject("firework blue");
		firework.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);

		yield return wait;

		// Conditions land after three half-second waits, about 1.5 s in; the last wait makes the
		// whole sequence last two seconds.
		_chessman.cm.addCondition(extraPowerData, _chessman);
		_chessman.cm.addCondition(extraHpData, _chessman);
		
		yield return wait;
	}
}
