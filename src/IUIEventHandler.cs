using UnityEngine;
/// <summary>
/// 隔著段距離處理 NGUI 的事件, 目前支援 uibutton 事件, click, continues press, onselect
/// </summary>
public interface IUIEventHandler
{
	/// <summary>
	/// Receives NGUI events for an object; willRemove is called before it is removed.
	/// </summary>
	void onClick(GameObject o);
	void onPress(GameObject o, bool isDown);
	void onLongPress(GameObject o);
	void onSelect(GameObject o, bool selected);
	void onDrag(GameObject o, Vector2 delta);
	void onDrop(GameObject o, GameObject drop);
	void willRemove(GameObject o);
}
