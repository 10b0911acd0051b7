/*
 * At battle start this unit plays its attack animation. On the hero side it redraws the player's
 * hand and waits for that to finish; the dungeon side just waits one second. It then compares the
 * rarity of the first two hand units. Equal rarity gives both permanent ExtraPower and ExtraHp
 * conditions, and different rarity gives one-turn PowerUpOneTurn and HpUpOneTurn instead. redrawOK
 * links the redraw callback didDrawChessman to the polling loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ラミアゲームルーム
// 召喚戦闘開始時、手札を引き直し、手札2枚のレアリティが同じ場合は両方のパワーとHPを永続的に上昇、そうでない場合はこのターンの間だけ上昇する。
public class LamiaGameRoom : ChessmanComponent, IBattleStart
{
	private bool redrawOK = false;
	/// <summary>
	/// Added to the max HP of both hand units. It is set by the "hp" parameter and passed on under
	/// the key additionMaxHp.
	/// </summary>
	private float additionHp = 1.0f;
	private float additionPower = 1.0f;

	protected override void initParam(Dictionary<string, string> param)
	{
		if(param != null)
		{
			if(param.ContainsKey("hp"))
			{
				additionHp = float.Parse(param["hp"]);
			}
			if(param.ContainsKey("power"))
			{
				additionPower = float.Parse(param["power"]);
			}
		}
	}

	public override string getBattleTitle()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_lamia_game_room_title");
	}

	public override string getBattleDescription()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_lamia_game_room_desc").Replace("{power}", additionPower.ToString()).Replace("{hp}", additionHp.ToString());
	}

	protected override void _activate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.BattleStart, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.BattleStart, this);
	}

	public override bool shouldExecuteEvent(GPEvent e)
	{
		return _chessman.hp > 0;
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		gm.resourcePool.getNextObject("lamia fire").placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);

		DCPlayer player;
		if(_chessman.camp == DCPlayer.Camp.Hero)
		{
			player = gm.hero;
			// Cleared before the redraw starts, so a callback that runs during the call is not
			// overwritten. The loop below then polls once per frame until it is set.
			redrawOK = false;
			gm.hero.redrawFullChessman(gm, didDrawChessman, true);
			do
			{
				yield return null;
			} while(!redrawOK);
		}
		else
		{
			player = gm.dungeon;
			yield return new WaitForSeconds(1.0f);
		}
		// Both of the first two hand slots must be filled; otherwise no bonus is given and only
		// the closing animation runs.
		if(player.hand[0] != null && player.hand[1] != null)
		{
			ConditionData powerAddon = new ConditionData();
			ConditionData hpAddon = new ConditionData();
			string effectName;
			if(player.hand[0].rarity == player.hand[1].rarity)
			{
				effectName = "beam purple";
				powerAddon.name = "ExtraPower";
				powerAddon.param = new Dictionary<string, string>();
				powerAddon.param["additionPower"] = additionPower.ToString();
				hpAddon.name = "ExtraHp";
				hpAddon.param = new Dictionary<string, string>();
				hpAddon.param["additionMaxHp"] = additionHp.ToString();
			}
			else
			{
				effectName = "beam";
				powerAddon.name = "PowerUpOneTurn";
				powerAddon.param = new Dictionary<string, string>();
				powerAddon.param["additionPower"] = additionPower.ToString();
				hpAddon.name = "HpUpOneTurn";
				hpAddon.param = new Dictionary<string, string>();
				hpAddon.param["additionMaxHp"] = additionHp.ToString();
			}
			// The same two ConditionData objects are handed to both units.
			player.hand[0].cm.addCondition(powerAddon, _chessman);
			player.hand[0].cm.addCondition(hpAddon, _chessman);
			player.hand[1].cm.addCondition(powerAddon, _chessman);
			player.hand[1].cm.addCondition(hpAddon, _chessman);

			if(_chessman.camp == DCPlayer.Camp.Hero)
			{
				// Beam effects appear only on the hero side; the dungeon side still gets the
				// conditions.
				List<GameObject> fx = gm.resourcePool.getNextObject(effectName, 2);
				fx[0].placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(player.hand[0]));
				fx[1].placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(player.hand[1]));
			}

			yield return new WaitForSeconds(1.0f);
		}
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		// Waits slightly longer than the 0.2-second sprite revert, so the revert has finished
		// before the event ends.
		yield return new WaitForSeconds(0.21f);
	}

	private void didDrawChessman()
	{
		redrawOK = true;
	}
}
