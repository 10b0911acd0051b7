/*
 * Lazily created ScriptableObject singleton that builds battle chessmen from the "Chessman"
 * prefab. The shorter createChessman overloads fill in Vector3.zero and a null sender, then call
 * the full version. That version sets up the transform and sprites and finishes with init. The
 * factory also keeps one reusable chessman that resetInfoChessman wipes and re-initialises with
 * new data.
 */
using UnityEngine;

/**
 * 角色棋子工厂,用来生产棋子。
 */
public class ChessmanFactory : DCScriptBase
{
	private static ChessmanFactory mInstance;
	private Chessman _tempChessman;

	public ChessmanFactory()
	{}

	public static ChessmanFactory instance
	{
		get
		{
			// Created on first access; OnDestroy clears the static so a later access makes a new
			// one.
			if (mInstance == null)
			{
				mInstance = ScriptableObject.CreateInstance<ChessmanFactory>();
			}
			return mInstance;
		}
	}

	void OnDestroy()
	{
		// Only the current instance clears the static, so destroying another copy leaves the
		// singleton in place.
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	/**
	 * @param data 棋子数据。
	 * @param parent 棋子父容器。
	 */
	public Chessman createChessman(ChessmanData data, Transform parent, DCPlayer.Camp camp)
	{
		return createChessman(data, parent, Vector3.zero, camp);
	}
	
	public Chessman createChessman(ChessmanData data, Transform parent, Vector3 localPosition, DCPlayer.Camp camp)
	{
		return createChessman(data, parent, localPosition, camp, null);
	}
	
	public Chessman createChessman(ChessmanData data, Transform parent, Vector3 localPosition, DCPlayer.Camp camp, IAddonSender sender)
	{
		ResourceLoader resourceLoader = ResourceLoader.instance;
		GameObject prefab = resourceLoader.getPrefab("Chessman");
		GameObject cs = GameObject.Instantiate(prefab) as GameObject;
		// The new object is named after the data id.
		cs.name = data.id;
		cs.transform.parent = parent;
		cs.transform.localPosition = localPosition;
		cs.transform.localScale = Vector3.one;
		Chessman cm = cs.GetComponent<Chessman>();
		
		cm.sprite.atlas = resourceLoader.getChessmanAtlas(data.atlas);
		cm.sprite.spriteName = data.sprite;
		
		// An empty overlay name hides the overlay; otherwise the sprite name gets the "overlay "
		// prefix, so "x" becomes "overlay x".
		if (string.IsNullOrEmpty(data.spriteOverlay))
		{
			NGUITools.SetActiveSelf(cm.spriteOverlay.gameObject, false);
		}
		else
		{
			NGUITools.SetActiveSelf(cm.spriteOverlay.gameObject, true);
			cm.spriteOverlay.spriteName = "overlay " + data.spriteOverlay;
		}

		// init runs last, after the prefab, sprites and overlay are set up.
		cm.init(data, camp, sender);
		return cm;
	}

	public Chessman resetInfoChessman(ChessmanData data)
	{
		Chessman chessman = getTempChessman();
		// Components and conditions are cleared first so nothing from the previous data stays on
		// the reused chessman.
		chessman.clearComponents(true);
		chessman.cm.clearConditions(true);
		chessman.init(data, DCPlayer.Camp.Hero);
		return chessman;
	}

	private Chessman getTempChessman()
	{
		if (_tempChessman == null)
		{
			// The first call builds the chessman from the data with id "0" under
			// UICamera.currentCamera, so a current UI camera must exist at that point.
			_tempChessman = createChessman(ResourceLoader.instance.getChessmanData("0"), UICamera.currentCamera.transform, DCPlayer.Camp.Hero);
		}

		return _tempChessman;
	}
}
