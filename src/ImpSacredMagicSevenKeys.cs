using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sacred Magic: Seven Keys
/// - Swords gather near the caster and are shot one by one at the chosen enemy,
///   then at random enemies once the chosen enemy is expected to fall.
/// </summary>
public class ImpSacredMagicSevenKeys : ComponentImplement
{
	private List<GameObject> swords;
	private int costSP = -1;
	/// <summary>
	/// Damage multiplier per sword; also shown in the description through {power}.
	/// </summary>
	private float power = 1;
	/// <summary>
	/// Default of seven; the pool must return at least this many swords or the indexing below
	/// fails.
	/// </summary>
	private int swordNumber = 7;

	/// <see cref="ComponentImplement.init(Chessman, IChessmanAction, Dictionary{string, string})"/>
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);

		if (param != null)
		{
			if (param.ContainsKey("actionSP"))
			{
				costSP = int.Parse(param["actionSP"]);
			}

			if (param.ContainsKey("power"))
			{
				power = float.Parse(param["power"]);
			}

			if (param.ContainsKey("sword"))
			{
				swordNumber = int.Parse(param["sword"]);
			}
		}
	}

	/// <see cref="ComponentImplement.getBattleTitle()"/>
	public override string getBattleTitle ()
	{
		return DCLocalization.instance.Get("battleinfo_sacred_magic_seven_keys_title");
	}

	/// <see cref="ComponentImplement.getBattleDescription()"/>
	public override string getBattleDescription ()
	{
		string text = DCLocalization.instance.Get ("battleinfo_sacred_magic_seven_keys_desc");
		return text.Replace ("{power}", power.ToString());
	}

	/// <see cref="ComponentImplement.getIconSpriteName()"/>
	public override string getIconSpriteName ()
	{
		return "action sacred magic seven keys";
	}

	/// <see cref="ComponentImplement.getActionSP()"/>
	public override int getActionSP ()
	{
		return costSP;
	}

	/// <see cref="ComponentImplement.canDoAction()"/>
	public override bool canDoAction ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		// Needs at least one enemy that a single-target skill can hit.
		return gm.bf.unitController.canDoOneEnemySkill(_chessman.camp);
	}

	/// <see cref="ComponentImplement.getValidPoints()"/>
	public override List<Vector3> getValidPoints ()
	{
		GamePlayManager gm = GamePlayManager.instance;

		return gm.bf.unitController.getValidPointsForOneEnemySkill(_chessman.camp);
	}

	/// <see cref="ComponentImplement.getActionArea(Vector3)"/>
	public override List<Vector3> getActionArea (Vector3 fromPoint)
	{
		// Only the chosen point is highlighted, though swords may later strike other enemies.
		List<Vector3> result = new List<Vector3>();
		result.Add(fromPoint);
		return result;
	}

	/// <see cref="ComponentImplement.descriptionForCannotPlayDialog()"/>
	public override string descriptionForCannotPlayDialog ()
	{
		return DCLocalization.instance.Get("you_cannot_do_it");
	}

	/// <see cref="ComponentImplement.onConfirmPoint(Vector3)"/>
	public override IEnumerator onConfirmPoint (Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		int sp = this.getActionSP ();
		// cost points.
		if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
		{
			_chessman.sp -= sp;
		}

		// Visual flow
		yield return gm.StartCoroutine (this.performAnimation (gm, placeOn));

		// Start event
		yield return gm.StartCoroutine(gm.eventCenter.startEvent());
	}

	private IEnumerator performAnimation (GamePlayManager gm, Vector3 targetPoint)
	{
		// Fetched before any animation, so the target is the unit standing there when the action
		// is confirmed.
		Chessman targetChessman = gm.bf.unitController.getChessman(targetPoint);

		Vector3 targetPosition = gm.bf.pointToLocalPosition(targetPoint, 0f);
		// 1. init swords at the caster
		yield return gm.StartCoroutine (this.initSwords(gm));
		// 2. wait until they reach the position
		yield return gm.StartCoroutine (this.moveSwordsToReadyPosition(gm, targetPosition));
		// 3. start attack
		yield return gm.StartCoroutine(this.startToShotTarget(gm, targetChessman, targetPosition));
	}

	private IEnumerator initSwords (GamePlayManager gm)
	{
		// Color array
		Color[] colors = new Color[]
		{
			new Color (255f/255f, 90f/255f, 90f/255f, 1f),
			new Color (255f/255f, 155f/255f, 90f/255f, 1f),
			new Color (255f/255f, 239f/255f, 90f/255f, 1f),
			new Color (110f/255f, 255f/255f, 90f/255f, 1f),
			new Color (90f/255f, 208f/255f, 255f/255f, 1f),
			new Color (90f/255f, 131f/255f, 255f/255f, 1f),
			new Color (110f/255f, 90f/255f, 255f/255f, 1f)
		};

		Vector3 initPosition = gm.bf.getLocalPositionByChessman(_chessman);

		// init swords
		swords = gm.resourcePool.getNextObject("particle sword", this.swordNumber);
		for (int i = 0; i < swords.Count; i ++)
		{
			ParticleSystem particle = swords[i].GetComponent<ParticleSystem>();
			// IMPORTANT: Remove all residual particles
			particle.enableEmission = false;
			particle.Clear();
			// place in the effect folder
			swords[i].placeIn(gm.bf.effectFolder, initPosition);

			// Colours repeat after seven, so an eighth sword takes the first colour again.
			int colorIndex = i % colors.Length;
			swords[i].GetComponent<Sword>().SetColor(colors[colorIndex]);
		}
		// waiting frame ended
		yield return new WaitForEndOfFrame();
		// IMPORTANT: Restart the emission for rotation
		for (int i = 0; i < swords.Count; i ++)
		{
			ParticleSystem particle = swords[i].GetComponent<ParticleSystem>();
			// IMPORTANT: Restart the emission for rotation
			particle.enableEmission = true;
		}
	}

	private IEnumerator moveSwordsToReadyPosition (GamePlayManager gm, Vector3 targetPosition)
	{
		float duration = 1f;

		Vector3 selfPosition = gm.bf.getLocalPositionByChessman(_chessman);

		// If this is a hero and the target is in the other side
		if (_chessman.camp==DCPlayer.Camp.Hero
		 && 1 == gm.hero.leader.IndexOf(_chessman)
		 && targetPosition.x >= 510)
		{
			selfPosition = gm.bf.getLocalPositionByChessman(gm.hero.leader[0]);
		}

		// calculate positions for all swords
		float distance = Vector3.Distance(gm.bf.getLocalPositionByChessman(_chessman), targetPosition);
		float readyDistance = distance - 128f;
		// Swords stop 128 units short of the caster toward the target, but never closer than 256
		// units to the target; Lerp goes past the caster when distance is under 256.
		if (readyDistance < 256f)
		{
			readyDistance = 256f;
		}
		// Spread angle shrinks with distance: at 384 units the swords are 10 degrees apart, at 768
		// they are 5.
		float deg = 3840f / distance;

		// The integer division is done before the cast; for 7 swords the offset is 3, so angles
		// run from -3 to +3 steps around the line to the target.
		int indexOffset = Mathf.FloorToInt((float)(this.swordNumber / 2));

		Vector3 lerpPosition = Vector3.Lerp(targetPosition, selfPosition, readyDistance / distance);

		Vector3[] positions = new Vector3[this.swordNumber];
		for (int i = 0; i < this.swordNumber; i ++)
		{
			float rad = deg * (i-indexOffset) * Mathf.Deg2Rad;
			// Rotates the ready point about the target by rad, so every sword stays the same
			// distance from it.
			float x = (lerpPosition.x - targetPosition.x) * Mathf.Cos(rad) - (lerpPosition.y - targetPosition.y) * Mathf.Sin(rad) + targetPosition.x;
			float y = (lerpPosition.x - targetPosition.x) * Mathf.Sin(rad) + (lerpPosition.y - targetPosition.y) * Mathf.Cos(rad) + targetPosition.y;
			positions[i] = new Vector3(x, y);
			swords[i].GetComponent<Sword>().LookAt(targetPosition);

			TweenPosition tween = DCTweenPosition.Begin(swords[i], duration, positions[i]);
			tween.method=UITweener.Method.EaseOut;
		}

		WaitForSeconds wait = new WaitForSeconds(duration);
		yield return wait;

		for (int i = 0; i < this.swordNumber; i ++)
		{
			swords[i].GetComponent<Sword>().Hold();
		}

		// delay for users to see the view
		yield return wait;
	}


	private IEnumerator startToShotTarget (GamePlayManager gm, Chessman target, Vector3 targetPosition)
	{
		float delay = 0.5f;
		WaitForSeconds waitDelay = new WaitForSeconds(delay);

		DCPlayer player = gm.getPlayer(this._chessman.camp);
		// Targets are chosen all at once up front from predicted damage, before any sword lands.
		List<Chessman> swordTargets = getSwordTargets(gm, player.againstCamp, target, this._chessman, this._action as IAddon, this.swordNumber, this.power);
		if (swordTargets != null && swordTargets.Count > 0)
		{
			int index = 0;
			// Every sword but the last is fired without waiting, half a second apart; the last one
			// is awaited so the flow ends after its damage.
			while(index < swordTargets.Count - 1)
			{
				// shot sword in the order of from-end
				// Non-blocking
				gm.StartCoroutine(this.shotOne(gm, swordTargets[index], swords[index]));

				yield return waitDelay;
				index ++;
			}
			yield return gm.StartCoroutine(this.shotOne(gm, swordTargets[index], swords[index]));
		}

		// remove all swords
		for (int i = 0; i < swords.Count; i ++)
		{
			// Swords that already hit were set inactive in shotOne; only the unused ones are
			// stopped here.
			if (NGUITools.GetActive(swords[i]))
			{
				swords[i].GetComponent<ParticleSystem>().Stop();
			}
		}
		swords.Clear();

		// Runs even when no targets were found, so it assumes getSwordTargets never returns null.
		swordTargets.Clear();

		// delay for users to see the view
		yield return waitDelay;
	}

	private IEnumerator shotOne (GamePlayManager gm, Chessman target, GameObject sword)
	{
		Vector3 startPosition = sword.transform.localPosition;
		Vector3 destination = gm.bf.pointToLocalPosition(target.point, 0f);

		// 400 px per secs
		float speed = 400f;
		// At 400 units per second, a flight of 800 units lasts 2 seconds.
		float duration = Vector3.Distance(startPosition, destination) / speed;

		sword.GetComponent<Sword>().LookAt(destination);

		Hashtable param = new Hashtable();
		param["position"] = destination;
		param["islocal"] = true;
		param["time"] = duration;
		param["easetype"] = iTween.EaseType.easeInBack;
		param["ignoretimescale"] = false;

		// Stops any earlier tween on the sword so the new move is the only one running.
		iTween.Stop(sword);
		iTween.MoveTo(sword, param);
		
		// Wait for showing
		yield return new WaitForSeconds (duration);
		
		// remove the sword after touch the destination
		NGUITools.SetActiveSelf(sword, false);
		// Effect.
		GameObject fx = gm.resourcePool.getNextObject("hit");
		fx.placeIn(gm.bf.effectFolder, destination);

		// Damage data
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this._action as IAddon, target);
		damageData["power"] = this.power;
		
		// Do damage and waiting until finished
		yield return gm.StartCoroutine(target.takeDamage(startPosition , damageData));
	}

	/// <summary>
	/// Picks the target of each sword. The first target is hit until it is expected to fall,
	/// then the remaining swords pick random enemies that are still expected to stand.
	/// </summary>
	public static List<Chessman> getSwordTargets (GamePlayManager gm, DCPlayer.Camp enemyCamp, Chessman firstTarget, Chessman attacker, IAddon attackerAddon, int number, float damage)
	{
		List<Chessman> candidates = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// The chosen enemy is moved to the front, and is added even if the filter left it out.
		candidates.Remove(firstTarget);
		candidates.Insert(0, firstTarget);

		List<Chessman> result = new List<Chessman>(number);
		List<float> remainingHp = new List<float>(candidates.Count);
		for (int i = 0; i < candidates.Count; i++)
		{
			remainingHp.Add(candidates[i].hp);
		}

		bool aimFirstTarget = true;
		// A second list is kept so every enemy is ended below even after candidates shrink.
		List<Chessman> enemies = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		for (int i = 0; i < enemies.Count; i++)
		{
			// Damage prediction is bracketed by the Start and End calls; every Start here is
			// matched by an End after the loop.
			enemies[i].cm.preCalculateStart();
		}

		do
		{
			// drop the chessmen that are expected to fall
			for (int i = remainingHp.Count - 1; i >= 0; i--)
			{
				if (remainingHp[i] <= 0f)
				{
					if (candidates[i] == firstTarget)
					{
						// Once the chosen enemy is predicted to fall, later swords pick at random.
						aimFirstTarget = false;
					}
					remainingHp.RemoveAt(i);
					candidates.RemoveAt(i);
				}
			}

			if (candidates.Count <= 0)
			{
				// Stops early when every enemy is predicted down, so fewer targets than swords can
				// come back.
				break;
			}

			int targetIndex;
			Chessman next;
			if (aimFirstTarget)
			{
				targetIndex = 0;
				next = candidates[0];
			}
			else
			{
				// Random choice among enemies still predicted to stand; the same one may be picked
				// again.
				targetIndex = UnityEngine.Random.Range(0, candidates.Count);
				next = candidates[targetIndex];
			}
			result.Add(next);
			number--;

			Hashtable damageData = gm.eventCenter.getDefaultDamageData(attacker, attackerAddon, next);
			damageData["power"] = damage;
			damageData = next.cm.preCalculateDamage(damageData);

			float expectedDamage = 0f;
			if (!(bool)damageData["isMiss"])
			{
				expectedDamage += (float)damageData["power"];
			}
			// A critical adds its amount even on a miss.
			expectedDamage += (float)damageData["critical"];
			remainingHp[targetIndex] -= expectedDamage;
		} while (number > 0);

		for (int i = 0; i < enemies.Count; i++)
		{
			enemies[i].cm.preCalculateEnd();
		}

		return result;
	}
}
