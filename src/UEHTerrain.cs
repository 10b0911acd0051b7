/*
 * Routes UI events on terrain objects (an Enchantment or GamePlayCastle component) to the chessman
 * standing on that terrain, or opens terrain info on a downward swipe. Click, press and long press
 * turn the object into a board point, look up the chessman there, and pass the event to that
 * chessman's own handler with the chessman's GameObject. Nothing happens if either is missing.
 */
using UnityEngine;

public class UEHTerrain : IUIEventHandler
{
	/// <summary>
	/// Minimum downward travel of the whole touch, so a drag counts as a swipe only once
	/// totalDelta.y is below -64.
	/// </summary>
	protected float acceptSwipeDelta = 64f;
	/// <summary>
	/// Maximum sideways travel: a total delta of (30, -100) is accepted, while (200, -100) is not.
	/// </summary>
	protected float acceptSwiptXRange = 128f;
	
	public void onClick(GameObject o)
	{
		Chessman chessman = this.getChessman(o);
		if (chessman != null)
		{
			IUIEventHandler h = chessman.getUIHandler();
			if (h != null)
				h.onClick(chessman.gameObject);
		}
	}
	
	public void onPress(GameObject o, bool isDown)
	{
		Chessman chessman = this.getChessman(o);
		if (chessman != null)
		{
			IUIEventHandler h = chessman.getUIHandler();
			if (h != null)
				h.onPress(chessman.gameObject, isDown);
		}
	}
	
	public void onLongPress(GameObject o)
	{
		Chessman chessman = this.getChessman(o);
		if (chessman != null)
		{
			IUIEventHandler h = chessman.getUIHandler();
			if (h != null)
				h.onLongPress(chessman.gameObject);
		}
	}
	
	public void onSelect(GameObject o, bool selected)
	{
	}
	
	public void onDrag(GameObject o, Vector2 delta)
	{
		if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) < this.acceptSwiptXRange &&
			UICamera.currentTouch.totalDelta.y < -1f * this.acceptSwipeDelta)
		{
			Enchantment enchantment;
			GamePlayCastle castle;
			this.findTerrainObjects(o, out enchantment, out castle);
			GamePlayManager.instance.uiController.showTerrainInfo(enchantment, castle);
		}
	}
	
	public void onDrop(GameObject o, GameObject drop)
	{
	}
	
	public void willRemove(GameObject o)
	{
	}
	
	private Vector3 getPoint(GameObject o)
	{
		Enchantment enchantment;
		GamePlayCastle castle;
		this.findTerrainObjects(o, out enchantment, out castle);
		// An enchantment's point wins over the castle's. With neither, Vector3.zero is returned,
		// and getChessman then looks up whatever is at the origin.
		if (enchantment != null)
			return enchantment.point;
		if (castle != null)
			return castle.point;

		Debug.LogWarning("Cannot find enchantment nor castle");
		return Vector3.zero;
	}
	
	private Chessman getChessman(GameObject o)
	{
		GamePlayManager gm = GamePlayManager.instance;
		Vector3 point = this.getPoint(o);
		Chessman chessman;
		gm.bf.unitController.tryGetChessman(point, out chessman);
		return chessman;
	}
	
	private void findTerrainObjects(GameObject o, out Enchantment enchantment, out GamePlayCastle castle)
	{
		enchantment = null;
		castle = null;
		GamePlayManager gm = GamePlayManager.instance;
		
		// For an enchantment, the castle is found by position at the enchantment's point, so both
		// outputs can be non-null. Otherwise only the object's own castle component is read.
		enchantment = o.GetComponent<Enchantment>();
		if (enchantment != null)
		{
			gm.bf.castleController.tryGetCastle(enchantment.point, out castle);
		}
		else
		{
			castle = o.GetComponent<GamePlayCastle>();
		}
	}
}
