/*
 * At battle start this unit picks up to count random living enemies and flies a projectile at each
 * in turn. A target that already carries a Chaos addon takes damage equal to power, and any other
 * target receives a Chaos condition. getTargetList chooses the targets and hasChaos picks the
 * branch. The two flow coroutines share the same projectile animation and differ only in their
 * final step. With eternal set, the component cannot be dispelled and its description gets the
 * no-dispel text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 召喚戦闘開始時、ランダムに選んだ相手ユニットにカオスを付与する。既にカオス状態のユニットにはダメージを与える
public class Insane : ChessmanComponent, IBattleStart
{
	private bool eternal;
	/// <summary>
	/// How many enemies are targeted, set by the "count" parameter. It also fills {num} in the
	/// title and description.
	/// </summary>
	private int count = 1;
	private float power = 1.0f;

	protected override void initParam(Dictionary<string, string> param)
	{
		if(param != null)
		{
			if(param.ContainsKey("eternal"))
			{
				eternal = bool.Parse(param["eternal"]);
			}
			if(param.ContainsKey("power"))
			{
				power = float.Parse(param["power"]);
			}
			if(param.ContainsKey("count"))
			{
				count = int.Parse(param["count"]);
			}
		}
	}

	public override bool canBeDispelled()
	{
		return !eternal;
	}

	public override string getBattleTitle()
	{
		DCLocalization loc = DCLocalization.instance;
		if(eternal)
		{
			return loc.Get("battleinfo_insane_eternal_title").Replace("{num}", count.ToString());
		}
		else
		{
			return loc.Get("battleinfo_insane_title").Replace("{num}", count.ToString());
		}
	}

	public override string getBattleDescription()
	{
		DCLocalization loc = DCLocalization.instance;
		string chaosStr = loc.Get("battleinfo_chaos_title");
		string ret = loc.Get("battleinfo_insane_desc").Replace("{num}", count.ToString()).Replace("{chaos}", chaosStr).Replace("{damage}", power.ToString());
		if(eternal)
		{
			return ret + loc.Get("battleinfo_no_dispel");
		}
		else
		{
			return ret;
		}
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

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		// A defeated unit skips every target and only yields one frame.
		if(_chessman.hp > 0)
		{
			GamePlayManager gm = GamePlayManager.instance;
			List<Chessman> targets = getTargetList(gm);
			if(targets != null)
			{
				for(int i = 0; i < targets.Count; i++)
				{
					if(hasChaos(targets[i]))
					{
						// Targets are handled strictly in order; each flow finishes before the
						// next target starts.
						yield return StartCoroutine(performDamageFlow(gm, targets[i]));
					}
					else
					{
						yield return StartCoroutine(performCastChaosFlow(gm, targets[i]));
					}
				}
			}
		}
		yield return null;
	}

	private List<Chessman> getTargetList(GamePlayManager gm)
	{
		DCPlayer.Camp againstCamp = gm.getPlayer(_chessman.camp).againstCamp;
		List<Chessman> enemies = gm.bf.unitController.getChessmanList(againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		enemies = gm.bf.unitController.filterZeroHp(enemies);
		// A null list is passed back unchanged, and onReceiveEvent then skips the whole effect.
		if(enemies == null)
		{
			return enemies;
		}
		int n = Mathf.Min(count, enemies.Count);
		// Partial shuffle: each pass takes a random element from index i onward and moves it to
		// the front, pushing earlier picks back one place. Example with count 2 and [A,B,C,D]:
		// picking C gives [C,A,B,D], then picking D from index 1 onward gives [D,C,A,B], which is
		// trimmed below to [D,C].
		for(int i = 0; i < n; i++)
		{
			int randomIndex = DCUtility.RandomRange(i, enemies.Count);
			Chessman c = enemies[randomIndex];
			enemies.RemoveAt(randomIndex);
			enemies.Insert(0, c);
		}
		// Drops everything past the picked entries. With count 0 the list is emptied, and with
		// count at least the list size every survivor stays, reordered.
		if(enemies.Count > count)
		{
			enemies.RemoveRange(count, enemies.Count - count);
		}
		return enemies;
	}

	private bool hasChaos(Chessman c)
	{
		List<IAddon> addons = c.getAllAddons();
		if(addons == null)
		{
			return false;
		}
		for(int i = 0; i < addons.Count; i++)
		{
			// Matches on the runtime type name, the same "Chaos" name that performCastChaosFlow
			// gives the condition it adds.
			string addonType = addons[i].GetType().ToString();
			if(addonType == "Chaos")
			{
				return true;
			}
		}
		return false;
	}

	private IEnumerator performDamageFlow(GamePlayManager gm, Chessman target)
	{
		float speed = 480.0f;
		Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point);
		Vector3 toPosition = gm.bf.pointToLocalPosition(target.point);
		// Flight time at a fixed 480 local units per second, e.g. 240 units takes 0.5 seconds. The
		// projectile starts at the cell position of this unit's point.
		float duration = Vector3.Distance(fromPosition, toPosition) / speed;
		GameObject fx = gm.resourcePool.getNextObject("dark ball");
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		TweenPosition tween = DCTweenPosition.Begin(fx, duration, toPosition);
		tween.method = UITweener.Method.EaseIn;

		yield return new WaitForSeconds(duration);
		fx.GetComponent<UnityEngine.ParticleSystem>().Stop();
		GameObject exEffect = gm.resourcePool.getNextObject("poison ball");
		exEffect.placeIn(gm.bf.effectFolder, toPosition);
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
		damageData["power"] = power;
		yield return StartCoroutine(target.takeDamage(_chessman, damageData));
	}

	private IEnumerator performCastChaosFlow(GamePlayManager gm, Chessman target)
	{
		float speed = 480.0f;
		Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point);
		Vector3 toPosition = gm.bf.pointToLocalPosition(target.point);
		float duration = Vector3.Distance(fromPosition, toPosition) / speed;
		GameObject fx = gm.resourcePool.getNextObject("dark ball");
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		TweenPosition tween = DCTweenPosition.Begin(fx, duration, toPosition);
		tween.method = UITweener.Method.EaseIn;

		yield return new WaitForSeconds(duration);
		fx.GetComponent<UnityEngine.ParticleSystem>().Stop();
		GameObject exEffect = gm.resourcePool.getNextObject("poison ball");
		exEffect.placeIn(gm.bf.effectFolder, toPosition);
		// Only the condition name is set; no parameters are passed to Chaos.
		ConditionData chaosData = new ConditionData();
		chaosData.name = "Chaos";
		target.cm.addCondition(chaosData, _chessman);
	}
}
