using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Receives the NGUI events of its GameObject and hands them to one IUIEventHandler, so the
/// behaviour of a touched object can be swapped without touching the object. A press held for
/// longPressDuration becomes a long press, and the click that ends it is dropped. Callbacks bound
/// to an EventType run beside the handler.
/// </summary>
public class DCUIEventHandler : MonoBehaviour
{
	public enum EventType
	{
		Click
	}

	public float longPressDuration = 0.5f;

	IUIEventHandler _handler;
	Dictionary<EventType, System.Action<GameObject>> _bindings = new Dictionary<EventType, System.Action<GameObject>>();
	bool _pressing;
	bool _longPressed;
	float _pressTime;

	/// <summary>
	/// The handler being replaced hears willRemove first; null clears it.
	/// </summary>
	public void setHandler(IUIEventHandler handler)
	{
		if (_handler != null && _handler != handler)
		{
			_handler.willRemove(gameObject);
		}
		_handler = handler;
	}

	public IUIEventHandler getHandler()
	{
		return _handler;
	}

	public void bind(EventType type, System.Action<GameObject> callback)
	{
		_bindings[type] = callback;
	}

	void OnClick()
	{
		// The release of a long press is not a click.
		if (_longPressed)
		{
			_longPressed = false;
			return;
		}
		if (_handler != null)
		{
			_handler.onClick(gameObject);
		}
		System.Action<GameObject> callback;
		if (_bindings.TryGetValue(EventType.Click, out callback) && callback != null)
		{
			callback(gameObject);
		}
	}

	void OnPress(bool isDown)
	{
		_pressing = isDown;
		if (isDown)
		{
			_longPressed = false;
			_pressTime = Time.realtimeSinceStartup;
		}
		if (_handler != null)
		{
			_handler.onPress(gameObject, isDown);
		}
	}

	void OnSelect(bool selected)
	{
		if (_handler != null)
		{
			_handler.onSelect(gameObject, selected);
		}
	}

	void OnDrag(Vector2 delta)
	{
		// A drag is no longer a press that can become a long one.
		_pressing = false;
		if (_handler != null)
		{
			_handler.onDrag(gameObject, delta);
		}
	}

	void OnDrop(GameObject drop)
	{
		if (_handler != null)
		{
			_handler.onDrop(gameObject, drop);
		}
	}

	void Update()
	{
		// The press time is real time, so a long press works while the game is paused.
		if (_pressing && !_longPressed && Time.realtimeSinceStartup - _pressTime >= longPressDuration)
		{
			_longPressed = true;
			if (_handler != null)
			{
				_handler.onLongPress(gameObject);
			}
		}
	}

	void OnDisable()
	{
		_pressing = false;
	}
}
