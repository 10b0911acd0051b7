using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sacred Magic: All Seal
/// - Cast a shield on all allies
/// - Create obstruction enchantments on every block that can hold one
/// </summary>
public class ImpSacredMagicAllSeal : ComponentImplement
{
	private int costSP = -1;
	/// <summary>
	/// Default of 2 turns; a value of 0 or below turns the shield part off entirely.
	/// </summary>
	private int shieldTime = 2;
	private string titleKey = "battleinfo_sacred_magic_all_seal_title";

	#region implementations
	/// <see cref="ComponentImplement.init(Chessman, IChessmanAction, Dictionary{string, string})"/>
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);
		if (param != null)
		{
			if (param.ContainsKey("title"))
			{
				titleKey = param["title"];
			}

			if (param.ContainsKey("actionSP"))
			{
				costSP = int.Parse(param["actionSP"]);
			}

			if(param.ContainsKey("shield"))
			{
				shieldTime = int.Parse(param["shield"]);
			}
		}
	}

	/// <see cref="ComponentImplement.getBattleTitle()"/>
	public override string getBattleTitle ()
	{
		return DCLocalization.instance.Get(titleKey);
	}

	/// <see cref="ComponentImplement.getBattleDescription()"/>
	public override string getBattleDescription ()
	{
		DCLocalization loc = DCLocalization.instance;
		string text = DCLocalization.instance.Get ("battleinfo_sacred_magic_all_seal_desc");
		// The shield title's {num} is filled first, then that text replaces {shield} in the
		// description.
		text = text.Replace ("{shield}", loc.Get ("battleinfo_shield_title").Replace ("{num}", shieldTime.ToString()));
		text = text.Replace ("{obstruction}", loc.Get ("enchantment_name_obstruction"));
		return text;
	}

	/// <see cref="ComponentImplement.getIconSpriteName()"/>
	public override string getIconSpriteName ()
	{
		return "action sacred magic all seal";
	}

	/// <see cref="ComponentImplement.getActionSP()"/>
	public override int getActionSP ()
	{
		return costSP;
	}

	/// <see cref="ComponentImplement.canDoAction()"/>
	public override bool canDoAction ()
	{
		// the skill is used on the battlefield,
		// so the battlefield must be created before we start to use it.
		return true;
	}

	/// <see cref="ComponentImplement.getValidPoints()"/>
	public override List<Vector3> getValidPoints ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		// Any point works as a confirm point; placeOn is ignored by the effect itself.
		return gm.bf.unitController.getFullMapPoints();
	}

	/// <see cref="ComponentImplement.getActionArea(Vector3)"/>
	public override List<Vector3> getActionArea (Vector3 fromPoint)
	{
		return this.getValidPoints ();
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
	#endregion

	/// <summary>
	/// Starts the flow of stars:
	///  - init stars
	///  - shift the stars around the center
	///  - end effects:
	///    * gather at the center
	///    * move out to the outer points
	///    * stop effect
	///  - cast shields and create enchantments
	/// </summary>
	/// <returns>The animation.</returns>
	private IEnumerator performAnimation (GamePlayManager gm, Vector3 targetPoint)
	{
		// Grid point (2, 2) is used as the fixed visual centre of the board.
		Vector3 centerPosition = gm.bf.pointToLocalPosition(new Vector3(2f, 2f), 0f);
		// init stars
		List<GameObject> stars = gm.resourcePool.getNextObject("sprite ball long", 5);
		for (int i = 0; i < stars.Count; i ++)
		{
			ParticleSystem particle = stars[i].GetComponent<ParticleSystem>();
			// IMPORTANT: Remove all residual particles
			particle.enableEmission = false;
			particle.Clear();
			// place in the effect folder
			stars[i].placeIn(gm.bf.effectFolder, centerPosition);
		}
		// waiting frame ended
		yield return new WaitForEndOfFrame();
		// IMPORTANT: Restart the emission for rotation
		for (int i = 0; i < stars.Count; i ++)
		{
			ParticleSystem particle = stars[i].GetComponent<ParticleSystem>();
			particle.enableEmission = true;
		}

		// Create aura
		GameObject magicAura = gm.resourcePool.getNextObject("magic aura a big");
		magicAura.placeIn(gm.bf.effectFolder, centerPosition);
		// calculate positions
		Vector3[] points = new Vector3[5];
		float radius = 300f;
		// 72 degrees apart gives five evenly spaced points; starting at 90 puts the first one
		// straight above the centre.
		float avgRad = Mathf.Deg2Rad * 72;
		float startRad = Mathf.Deg2Rad * 90;
		for (int i = 0; i < 5; i++)
		{
			float x = Mathf.Cos(startRad + avgRad * i) * radius + centerPosition.x;
			float y = Mathf.Sin(startRad + avgRad * i) * radius + centerPosition.y;
			points[i] = new Vector3(x, y);
			// place the stars on the battlefield
			stars[i].placeIn(gm.bf.effectFolder, points[i]);
		}

		// Each call moves every star two points ahead; three calls move a star 6 steps, i.e. one
		// step past where it began.
		yield return gm.StartCoroutine(shiftStars(stars, points, 0, 2));
		yield return gm.StartCoroutine(shiftStars(stars, points, 2, 2));
		yield return gm.StartCoroutine(shiftStars(stars, points, 4, 2));
		yield return gm.StartCoroutine(endStars(stars, points, centerPosition));

		// Cast shield and createEnchantments
		castShieldOnAllies(gm);
		createEnchantments(gm);

		// Wait for seconds
		yield return new WaitForSeconds(0.7f);
	}

	/// <summary>
	/// Shift the star in the order
	/// </summary>
	IEnumerator shiftStars (List<GameObject> stars, Vector3[] points, int index, int shift)
	{
		int total = stars.Count;
		float duration = 0.8f;
		for (int i = 0; i < stars.Count; i++)
		{
			// total is 5, so with index 0 and shift 2 star 0 goes to point 2 and star 4 to point
			// 1.
			int currentIndex = (index + i) % total;
			int nextIndex = (currentIndex + shift) % total;
			TweenPosition tween = DCTweenPosition.Begin(stars[i], duration, points[nextIndex]);
			tween.method=UITweener.Method.EaseOut;
		}
		yield return new WaitForSeconds(duration);
	}

	IEnumerator endStars (List<GameObject> stars, Vector3[] points, Vector3 centerPosition)
	{
		float duration = 0.3f;
		WaitForSeconds wait = new WaitForSeconds(duration);
		// 1. Shift to center
		for (int i = 0; i < stars.Count; i++)
		{
			TweenPosition tween = DCTweenPosition.Begin(stars[i], duration, centerPosition);
			tween.method = UITweener.Method.EaseOut;
		}
		yield return wait;

		// 2. Shift outer star
		for(int i = 0; i < points.Length; i++)
		{
			// Mirrors each point through the centre's opposite side, doubling its distance: a
			// point 300 away moves to 600 away. This overwrites the caller's array.
			points[i] = points[i] * 2 - centerPosition;
			TweenPosition tween = DCTweenPosition.Begin(stars[i], duration, points[i]);
			tween.method = UITweener.Method.EaseOut;
		}
		yield return wait;

		// 3. Stop and remove all residual particles
		for (int i = 0; i < stars.Count; i++)
		{
			stars[i].GetComponent<ParticleSystem>().Stop();
		}
		// Only empties the list; the star objects stay owned by the resource pool.
		stars.Clear();
	}

	/// <summary>
	/// Casts the shield on allies.
	/// </summary>
	void castShieldOnAllies (GamePlayManager gm)
	{
		// Shield time is not bigger than 0 means skill will not do this effect.
		if (shieldTime <= 0)
			return;

		// Allies carrying ImmuneLeaderSkill are left out by the filter level.
		List<Chessman> chessmenFilter = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (chessmenFilter == null || chessmenFilter.Count == 0)
			return;
		for (int i = 0; i < chessmenFilter.Count; i++)
		{
			// Cast shield
			ConditionData shieldCondition = new ConditionData();
			shieldCondition.name = "Shield";
			shieldCondition.param = new Dictionary<string, string>();
			// A fresh ConditionData per ally, so no two chessmen share one param dictionary.
			shieldCondition.param["time"] = shieldTime.ToString();

			chessmenFilter[i].cm.addCondition(shieldCondition, _chessman);
		}
	}

	void createEnchantments (GamePlayManager gm)
	{
		// Create obstruction enchantments on every block that can hold one
		ResourceLoader rl = ResourceLoader.instance;

		for(int r = 0; r < gm.bf.rowNum; r++)
		{
			for(int c = 0; c < gm.bf.columnNum; c++)
			{
				Vector3 point = new Vector3(c, r);
				// Looked up anew for every block; canPlaceOn decides which blocks are skipped.
				EnchantmentData data = rl.getEnchantmentData("obstruction");

				// if the place on the point is not available
				if (!gm.bf.enchantmentController.canPlaceOn(data, point))
					continue;

				Vector3 localPosition = gm.bf.pointToLocalPosition(point, 0f);

				// The obstruction belongs to the caster's camp.
				Enchantment e = Enchantment.createEnchantment(data, gm.bf.enchantmentFolder, localPosition, _chessman.camp);
				gm.bf.enchantmentController.placeOn(e, point);
				// Show runs without waiting so all blocks animate together.
				gm.StartCoroutine(e.show());
			}
		}
	}
}
