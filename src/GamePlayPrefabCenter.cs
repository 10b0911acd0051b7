/*
 * Hands out pooled battle-field objects and puts them back into an inactive state. Each getter
 * pulls a named object from GamePlayManager.instance's resourcePool, parents it under the matching
 * battle-field folder and prepares its component. The hide methods undo this: they park objects at
 * TInactiveFlag's position, reset the scale, remove tweeners and deactivate them, ready for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePlayPrefabCenter : DCBase 
{
	/// <summary>
	/// Its local position is where hidden objects are parked, so it must be assigned before any
	/// hide call.
	/// </summary>
	public Transform TInactiveFlag;
	
	//get Object
	public Chest getNextChest() {
		GamePlayManager gameplay = GamePlayManager.instance;
		GameObject go = gameplay.resourcePool.getNextObject("chest");
		Chest chest = go.GetComponent<Chest>();
		// Parenting is handed to Chest.reset with chestFolder instead of being done by placeIn
		// here.
		chest.reset(gameplay.bf.chestFolder);
		return chest;
	}
	
	public ChestLight getNextChestLight() {
		GamePlayManager gameplay = GamePlayManager.instance;
		GameObject go = gameplay.resourcePool.getNextObject("chest light");
		go.placeIn(gameplay.bf.effectFolder);
		return go.GetComponent<ChestLight>();
	}
	
	public ChestExplosion getNextChestExplosion() {
		GamePlayManager gameplay = GamePlayManager.instance;
		GameObject go = gameplay.resourcePool.getNextObject("chest explosion");
		go.placeIn(gameplay.bf.effectFolder);
		return go.GetComponent<ChestExplosion>();
	}
	
	public GamePlayNumber getNextNumber(GamePlayNumber.Style style) {
		GamePlayManager gameplay = GamePlayManager.instance;
		GameObject go = gameplay.resourcePool.getNextObject("number");
		go.placeIn(gameplay.bf.numberFolder);
		GamePlayNumber gpn = go.GetComponent<GamePlayNumber>();
		gpn.changeStyle(style);
		return gpn;
	}

	public GameObject getMoraleEffect(MoraleData data) {
		GamePlayManager gameplay = GamePlayManager.instance;
		GameObject go = gameplay.resourcePool.getNextObject("morale");
		// Placed at the board position of data.fromPoint, converted to the effect folder's local
		// space.
		go.placeIn(gameplay.bf.effectFolder, gameplay.bf.pointToLocalPosition(data.fromPoint));
		
		UISprite uiSprite = go.GetComponent<UISprite>();
		uiSprite.alpha 		= 0;
		uiSprite.spriteName = data.spriteStyle;
		uiSprite.MakePixelPerfect();
		
		// The scale is zeroed after MakePixelPerfect and alpha is 0, so the caller must tween the
		// effect in to show it.
		go.transform.localScale = Vector3.zero;
		
		return go;
	}
	
	public GamePlayCastle createCastle() {
		GamePlayManager gameplay = GamePlayManager.instance;
		GameObject go = gameplay.resourcePool.getNextObject("castle");
		go.placeIn(gameplay.bf.castleFolder);
		return go.GetComponent<GamePlayCastle>();
	}
	
	//hideObject
	public void hideObject(DCBase go) {
		go.transform.localPosition 	= TInactiveFlag.localPosition;
		go.transform.localScale		= Vector3.one;
		go.removeTweener(go.gameObject);
		NGUITools.SetActiveSelf(go.gameObject, false);
	}
	
	//---------------------------------------------------------------------
	//GamePlayFlag
	//---------------------------------------------------------------------
	public List<GamePlayFlag> getGamePlayFlags(int number, GamePlayFlag.Style style) {
		GamePlayManager gameplay = GamePlayManager.instance;
		List<GamePlayFlag> results = new List<GamePlayFlag>(number);
		
		GamePlayFlag flag;
		string resourceName;
		switch (style) {
			case GamePlayFlag.Style.Confirm:
				// Confirm always yields one flag whatever number was asked for; for example,
				// number 4 gives a list of 1.
				number 		= 1;
				resourceName = "flag confirm";
				break;
			case GamePlayFlag.Style.SacrificeSelected:
			// Paired styles share one resource, while flag.style still records which style was
			// requested.
			case GamePlayFlag.Style.Sacrifice:
				resourceName = "flag sacrifice";
				break;
			case GamePlayFlag.Style.Action:
			case GamePlayFlag.Style.Select:
				resourceName = "flag action";
				break;
			case GamePlayFlag.Style.Special:
				resourceName = "flag special";
				break;
			default:
				resourceName = "flag default";
				break;
		}

		// The loop indexes gos up to number, so the pool must return that many objects. Each one
		// is parented directly to flagFolder with unit scale.
		List<GameObject> gos = gameplay.resourcePool.getNextObject(resourceName, number);
		for (int i = 0; i < number; i++) {
			gos[i].transform.parent = gameplay.bf.flagFolder;
			gos[i].transform.localScale = Vector3.one;
			flag = gos[i].GetComponent<GamePlayFlag>();
			flag.style = style;
			results.Add(flag);
		}
		
		return results;
	}
	
	public void hideGamePlayFlags(List<GamePlayFlag> flags) {
		GamePlayFlag flag;
		if (flags != null) {
			// A null list is ignored. Otherwise every flag is hidden and the caller's own list is
			// emptied afterwards.
			for (int i = flags.Count - 1; i >= 0; i--) {
				flag = flags[i];
				// Clearing the handler keeps a reused flag from firing an old callback, and alpha
				// goes back to 1 so reuse starts visible.
				flag.setHandler(null);
				
				flag.transform.localPosition = TInactiveFlag.localPosition;
				flag.transform.localScale	= Vector3.one;
				flag.sprite.alpha 		= 1;
				flag.removeTweener(flag.gameObject);
				NGUITools.SetActiveSelf(flag.gameObject, false);
			}
			flags.Clear();
		}
	}
}
