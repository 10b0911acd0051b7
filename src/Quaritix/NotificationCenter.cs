using System.Collections.Generic;

namespace Quaritix
{
	/// <summary>
	/// Named notifications inside the game: handlers register for a name, optionally for one
	/// sender only, and every post of that name reaches them in the order they registered. A
	/// handler is found again for removal by delegate equality, so a new delegate of the same
	/// method on the same object removes it.
	/// </summary>
	public class NotificationCenter
	{
		public delegate bool NotificationHandler(string notification, object sender, Dictionary<string, object> info);

		class Observer
		{
			public object sender;
			public NotificationHandler handler;
		}

		static NotificationCenter _defaultCenter;

		Dictionary<string, List<Observer>> _observers = new Dictionary<string, List<Observer>>();

		public static NotificationCenter DefaultCenter()
		{
			if (_defaultCenter == null)
			{
				_defaultCenter = new NotificationCenter();
			}
			return _defaultCenter;
		}

		/// <summary>
		/// A null sender hears the name from every sender.
		/// </summary>
		public void onNotification(string name, object sender, NotificationHandler handler)
		{
			List<Observer> list;
			if (!_observers.TryGetValue(name, out list))
			{
				list = new List<Observer>();
				_observers[name] = list;
			}
			Observer o = new Observer();
			o.sender = sender;
			o.handler = handler;
			list.Add(o);
		}

		public void offNotification(string name, NotificationHandler handler)
		{
			List<Observer> list;
			if (_observers.TryGetValue(name, out list))
			{
				list.RemoveAll(o => o.handler == handler);
			}
		}

		public void offNotification(string name, object sender, NotificationHandler handler)
		{
			List<Observer> list;
			if (_observers.TryGetValue(name, out list))
			{
				list.RemoveAll(o => o.handler == handler && o.sender == sender);
			}
		}

		public void offNotifications()
		{
			_observers.Clear();
		}

		public void postNotification(string name)
		{
			postNotification(name, null, null);
		}

		public void postNotification(string name, object sender, Dictionary<string, object> info)
		{
			List<Observer> list;
			if (!_observers.TryGetValue(name, out list))
			{
				return;
			}
			// A handler may add or remove handlers; the ones registered when the post began hear it.
			foreach (Observer o in list.ToArray())
			{
				if (o.sender == null || o.sender == sender)
				{
					o.handler(name, sender, info);
				}
			}
		}

		public int getRegisterCount(string name)
		{
			List<Observer> list;
			return _observers.TryGetValue(name, out list) ? list.Count : 0;
		}
	}
}
