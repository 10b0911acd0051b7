/*
 * Sets up a point-targeted action whose behaviour lives in an ImpSummonUnit instance created by
 * class name.
 */
using UnityEngine;
using System.Collections.Generic;

public class SummonUnit : ActionOnPoint
{

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		// Sets the container and data directly instead of calling base.onAddToChessman.
		_chessman = chessman;
		_componentData = data as ChessmanComponentData;
		_implement = ScriptableObject.CreateInstance("ImpSummonUnit") as ComponentImplement;
		
		// Forwards only the text keys, actionSP, iconSprite and summonId to the implement, and
		// keeps ultimate on this action. With no param map, the implement gets an empty
		// dictionary.
		Dictionary<string,string> dict = new Dictionary<string, string>();
		if (_componentData.param != null)
		{
			if (_componentData.param.ContainsKey("ultimate")) _isUltimate = bool.Parse(_componentData.param["ultimate"]);
			
			if (_componentData.param.ContainsKey("battleTitleKey")) dict.Add("battleTitleKey", _componentData.param["battleTitleKey"]);
			if (_componentData.param.ContainsKey("battleDescKey")) dict.Add("battleDescKey", _componentData.param["battleDescKey"]);
			
			if (_componentData.param.ContainsKey("actionSP")) dict.Add("actionSP", _componentData.param["actionSP"]);
			
			if (_componentData.param.ContainsKey("iconSprite")) dict.Add("iconSprite", _componentData.param["iconSprite"]);
			
			if (_componentData.param.ContainsKey("summonId")) dict.Add("summonId", _componentData.param["summonId"]);
		}
		
		_implement.init(chessman, this, dict);
	}
}
