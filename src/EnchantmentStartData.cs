/*
 * Start record that places one enchantment by id, board point and camp.
 */
using UnityEngine;

public class EnchantmentStartData : JsonData<EnchantmentStartData> {
	public string id;     //id
	public Vector3 point;   //location
	public DCPlayer.Camp camp;    //camp
	
	/// <summary>
	/// Both constructors default camp to Neutral, whereas chessman start records default to
	/// Dungeon.
	/// </summary>
	public EnchantmentStartData(){
		id  = null;
		point = Vector3.zero;
		camp  = DCPlayer.Camp.Neutral;
	}
	
	public EnchantmentStartData( string enchantmentId, Vector3 startPoint, DCPlayer.Camp enchantmentCamp = DCPlayer.Camp.Neutral ){
		id    = enchantmentId;
		point = startPoint;
		camp  = enchantmentCamp;
	}
}
