/*
 * A sacrifice action that places its piece through an "ImpMoveToBattlefield" implement, configured
 * entirely from the component parameters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class SacrificeAndMoveToBattlefield : SacrificeActionOnPoint
{
	public SacrificeAndMoveToBattlefield()
	{
	}
	
	/// <summary>
	/// Does not call base; it sets up the chessman, data and implement itself. "ultimate" is read
	/// first, then the optional JSON "param" dictionary (null when absent) is passed to the
	/// implement's init, and then "amount" is read.
	/// </summary>
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		_chessman = chessman;
		_componentData = data as ChessmanComponentData;
		
		_implement = ScriptableObject.CreateInstance("ImpMoveToBattlefield") as ComponentImplement;

		if (_componentData.param != null && _componentData.param.ContainsKey("ultimate"))
		{
			_isUltimate = bool.Parse(_componentData.param["ultimate"]);
		}
		
		Dictionary<string, string> dict;
		if (_componentData.param != null && _componentData.param.ContainsKey("param"))
		{
			dict = JsonReader.Deserialize<Dictionary<string, string>>(_componentData.param["param"]);
		}
		else
		{
			dict = null;
		}
		_implement.init(chessman, this, dict);
		
		if (_componentData.param != null && _componentData.param.ContainsKey("amount"))
		{
			oblationAmount = int.Parse(_componentData.param["amount"]);
		}
	}
	
	public override string getBattleTitle()
	{
		// The {num} placeholder in the localized text is replaced with the sacrifice count.
		return DCLocalization.instance.Get("battleinfo_sacrifice_and_move_title").Replace("{num}", oblationAmount.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_sacrifice_and_move_desc").Replace("{num}", oblationAmount.ToString());
	}
}
