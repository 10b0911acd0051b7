/*
 * Dispatches gameplay events, keyed by ChessmanComponent.Type, to the handlers registered for that
 * type, awaiting each handler's onReceiveEvent coroutine in turn. An event either joins a FIFO
 * queue through pushEvent and runs when startEvent drains it, or runs at once through
 * startImmediateEvent outside the queue. Each dispatch path wraps its work in
 * GamePlayManager.holdUI/releaseUI, so the UI stays busy until the handlers finish. Unregistering
 * nulls a slot instead of removing it, and removeNullReference compacts the lists later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

public class GamePlayEventCenter : DCBase {
	/// <summary>
	/// Handlers per event type, in registration order; slots may be null after unregister.
	/// </summary>
	private Dictionary<ChessmanComponent.Type, List<IGPEventHandler>> _registerDictionary = new Dictionary<ChessmanComponent.Type, List<IGPEventHandler>>();
	private Queue<GPEvent> _eventQueue = new Queue<GPEvent>();
	
	/// <summary>
	/// Builds a payload holding every key an event type uses, set to neutral values, so handlers
	/// can read and overwrite fields such as "canceled" or "power". A type without a case gets an
	/// empty table.
	/// </summary>
	public Hashtable defaultData(ChessmanComponent.Type type) {
		Hashtable table = new Hashtable();

		switch (type) {
		case ChessmanComponent.Type.OnLeaderSkill:
			table.Add("chessman", null);
			table.Add("actionAddon", null);
			break;
		case ChessmanComponent.Type.StageStart:
			table.Add("camp", DCPlayer.Camp.Hero);
			break;
		case ChessmanComponent.Type.WillEnterBattlefield:
			table.Add("canSummonUnit", true);
			table.Add("tweenSet", null);
			break;
		case ChessmanComponent.Type.DidEnterBattlefield:
			table.Add("chessman", null);
			break;
		case ChessmanComponent.Type.UnitCombat:
			table.Add("targetList", null);
			table.Add("isCounter", false);
			break;
		case ChessmanComponent.Type.DidActivateItem:
			table.Add("item", null);
			break;
		case ChessmanComponent.Type.DidTakeDamage:
			table.Add("attacker", null);
			table.Add("attackerAddon", null);
			table.Add("target", null);
			table.Add("power", 0f);
			table.Add("critical", 0f);
			table.Add("hasCritical", false);
			table.Add("isMiss", false);
			table.Add("canceled", false);
			table.Add("oldHp", 0f);
			break;
		case ChessmanComponent.Type.WillDie:
			table.Add("attacker", null);
			table.Add("canceled", false);
			break;
		case ChessmanComponent.Type.DidDie:
			table.Add("attacker", null);
			table.Add("attackerAddon", null);
			table.Add("target", null);
			table.Add("power", 0f);
			table.Add("critical", 0f);
			table.Add("isMiss", false);
			table.Add("point", Vector3.zero);
			break;
		case ChessmanComponent.Type.LeaveBattlefield:
			table.Add("chessman", null);
			table.Add("point", Vector3.zero);
			break;
		}
		
		return table;
	}
	
	/// <summary>
	/// Numeric and flag fields keep their defaults: 0 power and critical, no critical hit, no miss,
	/// not canceled.
	/// </summary>
	public Hashtable getDefaultDamageData(Chessman attacker, IAddon attackerAddon, Chessman target) {
		Hashtable table = defaultData(ChessmanComponent.Type.DidTakeDamage);
		table["attacker"] = attacker;
		table["attackerAddon"] = attackerAddon;
		table["target"] = target;
		return table;
	}

	/// <summary>
	/// Leaves the queue alone, so it can run from inside a handler while a queued event still sits
	/// at the queue head. With no handlers for the type it returns after a balanced hold and
	/// release.
	/// </summary>
	public IEnumerator startImmediateEvent(ChessmanComponent.Type type, System.Object sender, Hashtable data) {
		GamePlayManager gm = GamePlayManager.instance;
		gm.holdUI();
		
		GPEvent e = new GPEvent(type, sender, data);
		List<IGPEventHandler> registers;
		if (!_registerDictionary.TryGetValue(e.type, out registers)) {
			gm.releaseUI();
			yield break;
		}
		if (registers == null || registers.Count == 0) {
			gm.releaseUI();
			yield break;
		}
		
		yield return StartCoroutine(runEvent(e, registers));
		gm.releaseUI();
		yield return null;
	}

	/// <summary>
	/// The loop checks Count again after each event, so events pushed by handlers during the drain
	/// also run. An empty queue holds nothing.
	/// </summary>
	public IEnumerator startEvent() {
		if (_eventQueue.Count > 0) {
			GamePlayManager gm = GamePlayManager.instance;
			gm.holdUI();
			
			do {
				yield return StartCoroutine(coExecuteNextEvent(_eventQueue));
			} while(_eventQueue.Count > 0);
			
			gm.releaseUI();
		}
		
		yield return null;
	}

	public IEnumerator startEvent(ChessmanComponent.Type type, System.Object sender, Hashtable data) {
		// coExecuteNextEvent dequeues only after the handlers finish, so a call made from a queued
		// event's handler always finds a non-empty queue and lands here: the queue is logged and
		// nothing runs. pushEvent appends behind the running event instead.
		if (_eventQueue.Count != 0) {
			Debug.LogError("[GamePlayEventCenter][startEvent] Should start event from a empty queue. " + type);
			Debug.LogError(string.Format("Still {0} events in queue", _eventQueue.Count));
			var enumerator = _eventQueue.GetEnumerator();
			while (enumerator.MoveNext()) {
				Debug.Log(enumerator.Current);
			}
			yield return null;
		} else {
			GamePlayManager gm = GamePlayManager.instance;
			gm.holdUI();
			
			_eventQueue.Enqueue(new GPEvent(type, sender, data));
			
			do {
				yield return StartCoroutine(coExecuteNextEvent(_eventQueue));
			} while(_eventQueue.Count > 0);
			
			gm.releaseUI();
			yield return null;
		}
	}
	
	public void pushEvent(ChessmanComponent.Type type, System.Object sender, Hashtable data) {
		_eventQueue.Enqueue(new GPEvent(type, sender, data));
	}
	
	/// <summary>
	/// A handler that was unregistered leaves a null slot, so registering it again appends a new
	/// entry instead of reusing that slot.
	/// </summary>
	public void register(ChessmanComponent.Type type, IGPEventHandler handler) {
		if (!_registerDictionary.ContainsKey(type) || _registerDictionary[type] == null) {
			_registerDictionary[type] = new List<IGPEventHandler>();
		}
		if (!_registerDictionary[type].Contains(handler)) {
			_registerDictionary[type].Add(handler);
		}
	}
	
	/// <summary>
	/// Nulling keeps the indices that a running runEvent holds, in senderIndices and in its
	/// counter, pointing at the same handlers.
	/// </summary>
	public void unregister(ChessmanComponent.Type type, IGPEventHandler handler) {
		if (_registerDictionary.ContainsKey(type) && _registerDictionary[type] != null) {
			int index = _registerDictionary[type].IndexOf(handler);
			if (index >= 0) {
				_registerDictionary[type][index] = null;
			}
		}
	}
	
	public void removeNullReference() {
		foreach (KeyValuePair<ChessmanComponent.Type, List<IGPEventHandler>> pair in _registerDictionary) {
			if (pair.Value != null) {
				for (int i = pair.Value.Count - 1; i >= 0; --i) {
					if (pair.Value[i] == null) {
						pair.Value.RemoveAt(i);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Peeks so the event stays at the head while its handlers run. An event type with no handlers
	/// is dropped at once.
	/// </summary>
	private IEnumerator coExecuteNextEvent(Queue<GPEvent> queue) {
		if (queue.Count == 0) {
			yield break;
		}
		
		GPEvent e = queue.Peek();
		List<IGPEventHandler> registers;
		if (!_registerDictionary.TryGetValue(e.type, out registers)) {
			queue.Dequeue();
			yield break;
		}
		if (registers == null || registers.Count == 0) {
			queue.Dequeue();
			yield break;
		}
		
		yield return StartCoroutine(runEvent(e, registers));
		queue.Dequeue();
	}
	
	/// <summary>
	/// Handlers tied to the sender run first, then the rest in list order. For a Chessman sender
	/// these are addons whose getChessman() is that chessman; for any other sender, the handler
	/// equal to it. Example: list [A (addon of c), B, C (addon of c)] and sender c give
	/// senderIndices [0, 2], so A, C, then B run.
	/// </summary>
	private IEnumerator runEvent(GPEvent e, List<IGPEventHandler> registers) {
		IGPEventHandler sender = e.sender as IGPEventHandler;
		Chessman chessmanSender = e.sender as Chessman;
		List<int> senderIndices = new List<int>(2);
		if (chessmanSender != null) {
			int count = registers.Count;
			for (int i = 0; i < count; ++i) {
				if (registers[i] == null) {
					continue;
				}
				IAddon addonRegister = registers[i] as IAddon;
				if (addonRegister != null && addonRegister.getChessman() == chessmanSender) {
					senderIndices.Add(i);
				}
			}
		} else if (sender != null) {
			int count = registers.Count;
			for (int i = 0; i < count; ++i) {
				if (registers[i] == null) {
					continue;
				}
				if (registers[i].Equals(sender)) {
					senderIndices.Add(i);
				}
			}
		}
		{
			int count = senderIndices.Count;
			for (int i = 0; i < count; ++i) {
				int index = senderIndices[i];
				if (registers[index] != null && registers[index].shouldExecuteEvent(e)) {
					yield return StartCoroutine(registers[index].onReceiveEvent(e));
				}
			}
		}
		int registerIndex = 0;
		// The list and its Count are read again on each pass, so handlers appended by register
		// during an earlier handler are visited in this same run.
		while (registerIndex < _registerDictionary[e.type].Count) {
			registers = _registerDictionary[e.type];
			if (senderIndices.Contains(registerIndex)) {
				registerIndex++;
				continue;
			}
			if (registers[registerIndex] == null) {
				registerIndex++;
				continue;
			}
			if (registers[registerIndex].shouldExecuteEvent(e)) {
				yield return StartCoroutine(registers[registerIndex].onReceiveEvent(e));
			}
			registerIndex++;
		}
	}
}
