/*
 * UI event handler that reacts only to a long press. The pressed object's DisplayChessman data is
 * posted as a "show detail info" notification, and every other callback is empty.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * 方便集成的UIEventHandler，执行长按棋子的动作弹出棋子详情。
 */
public class UEHLongPressShowDetail : IUIEventHandler
{
	public void onClick(UnityEngine.GameObject o)
	{ }
	
	public void onPress(UnityEngine.GameObject o, bool isDown)
	{ }

	// 执行长安显示棋子详细信息。
	public void onLongPress(GameObject o)
	{
		DisplayChessman chessman = o.GetComponent<DisplayChessman>();
		Dictionary<string, object> data = new Dictionary<string, object>();
		// The value is null when the widget shows the tutorial or icon artwork instead of chessman
		// data.
		data.Add("chessmanData", chessman.getChessmanData());
		Quaritix.NotificationCenter.DefaultCenter().postNotification("show detail info", null, data);
	}
	
	public void onSelect(UnityEngine.GameObject o, bool selected)
	{ }
	
	public void onDrag(UnityEngine.GameObject o, Vector2 delta)
	{ }

	#region IUIEventHandler implementation

	public void onDrop (GameObject o, GameObject drop)
	{
	}

	public void willRemove (UnityEngine.GameObject o)
	{}

	#endregion

}
