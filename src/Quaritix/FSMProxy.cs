using System.Collections.Generic;

namespace Quaritix
{
	/// <summary>
	/// A state machine over named states of one owner. Changing state exits the current state,
	/// then enters the new one; changing to the state that is already current does nothing, so
	/// changeStateToNil first to enter it again. With no current state, update does nothing.
	/// </summary>
	public class FSMProxy<T>
	{
		T _owner;
		Dictionary<string, FSMState<T>> _states = new Dictionary<string, FSMState<T>>();
		FSMState<T> _current;
		string _currentName;

		public FSMProxy(T owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// The name of the current state, or null when there is none.
		/// </summary>
		public string currentStateName
		{
			get { return _currentName; }
		}

		public void addState(string name, FSMState<T> state)
		{
			_states[name] = state;
		}

		public void changeState(string name)
		{
			FSMState<T> next = _states[name];
			if (next == _current)
			{
				return;
			}
			changeStateToNil();
			_current = next;
			_currentName = name;
			next.enter(_owner);
		}

		/// <summary>
		/// Exits the current state and enters none.
		/// </summary>
		public void changeStateToNil()
		{
			FSMState<T> previous = _current;
			_current = null;
			_currentName = null;
			if (previous != null)
			{
				previous.exit(_owner);
			}
		}

		public void update()
		{
			if (_current != null)
			{
				_current.update(_owner);
			}
		}
	}
}
