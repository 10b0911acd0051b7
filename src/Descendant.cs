/*
 * Summons units for its chessman's camp from a configured list when perform runs. The title and
 * description depend on whether the component is eternal. onAddToChessman reads dispel immunity,
 * text keys, the placement range and the summon list. perform then walks the list group by group,
 * choosing a random unit id per group and a random point from getValidPoints.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Descendant : SelfDieListener
{
	public enum Range
	{
		Self,
		Near,
		All,
	}
	
	private string[][] summonData;
	private string battleTitleKey;
	private string battleDescKey;
	
	/// <summary>
	/// Eternal components cannot be dispelled; they use a fixed title and add a no-dispel note to
	/// the description.
	/// </summary>
	private bool eternal = false;
	private Range range = Range.Near;

	public override bool canBeDispelled()
	{
		return !eternal;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);
		
		if (_componentData.param != null)
		{
			Dictionary<string, string> param = _componentData.param;
			
			if (param.ContainsKey("eternal")) eternal = bool.Parse(param["eternal"]);
			if (param.ContainsKey("battleTitleKey")) battleTitleKey = param["battleTitleKey"];
			if (param.ContainsKey("battleDescKey")) battleDescKey = param["battleDescKey"];
			
			if (param.ContainsKey("range"))
			{
				// Enum.Parse accepts only the names Self, Near or All and throws on any other
				// text.
				range = (Range)Enum.Parse(typeof(Range), param["range"]);
			}
			
			if (param.ContainsKey("summonData") && string.IsNullOrEmpty(param["summonData"]) == false)
			{
				try
				{
					// Expects an array of id groups, for example [["a","b"],["c"]]: this gives two
					// summons, the first being a or b at random. On a parse failure the list stays
					// null and perform summons nothing.
					summonData = JsonFx.Json.JsonReader.Deserialize<string[][]>(param["summonData"]);
				}
				catch (Exception e)
				{
					Debug.LogError("[Descendant][onAdd] Parsing summonData failed. " + e.Message);
					Debug.LogError(param["summonData"]);
					
					summonData = null;
				}
			}
		}
	}
	
	public override string getBattleTitle()
	{
		if (eternal)
		{
			return DCLocalization.instance.Get("battleinfo_descendant_eternal_title");
		}
		else
		{
			return DCLocalization.instance.Get(battleTitleKey);
		}
	}
	
	public override string getBattleDescription()
	{
		DCLocalization lm = DCLocalization.instance;
		if (eternal)
		{
			return lm.Get(battleDescKey) + lm.Get("battleinfo_no_dispel");
		}
		else
		{
			return lm.Get(battleDescKey);
		}
	}
	
	public override string getAddonIconName()
	{
		return null;
	}

	protected override GameObject getDeadFx(GamePlayManager gm)
	{
		return gm.resourcePool.getNextObject("sky rays");
	}

	protected override IEnumerator perform(GamePlayManager gm, GPEvent e)
	{
		yield return new WaitForSeconds(1.0f);
		
		if (summonData == null) yield break;
		
		for (int i = 0; i < summonData.Length; ++i)
		{
			if (summonData[i] == null) continue;
			
			int randomIdIndex = UnityEngine.Random.Range(0, summonData[i].Length);
			string id = summonData[i][randomIdIndex];
			if (id == null) continue;

			ChessmanData unitData = ResourceLoader.instance.getChessmanData(id);
			
			// Points are fetched again for each group and each summon is awaited, so later groups
			// see tiles taken by earlier summons. A group with no valid point is skipped.
			List<Vector3> validPoints = getValidPoints(gm, unitData);
			if (validPoints.Count <= 0) continue;
			
			Vector3 summonPoint = validPoints[UnityEngine.Random.Range(0, validPoints.Count)];
			yield return gm.StartCoroutine(gm.summonFlow.startSummonDescendantFlow(gm.getPlayer(_chessman.camp), unitData, summonPoint, "drop"));
		}
	}
	
	private List<Vector3> getValidPoints(GamePlayManager gm, ChessmanData data)
	{
		List<Vector3> result = null;
		switch (range)
		{
			case Range.Self:
				// Self allows only the chessman's own tile, and only when the enchantment
				// controller accepts the summon there; otherwise the list is empty.
				if (gm.bf.enchantmentController.validateSummonWithEnchantment(_chessman.point, data, _chessman.camp) == true)
				{
					result = new List<Vector3>() { _chessman.point };
				}
				else
				{
					result = new List<Vector3>();
				}
				break;
			case Range.Near:
				result = gm.bf.unitController.getValidSummonPointsNear(data, _chessman.camp, _chessman.point);
				break;
			case Range.All:
			default:
				result = gm.bf.unitController.getValidSummonPoints(data, _chessman.camp);
				break;
		}
		return result;
	}
}
