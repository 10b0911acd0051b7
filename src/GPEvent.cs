/*
 * Holds one gameplay event: its component type, the sender object and a Hashtable of parameters,
 * with ToString showing only the type.
 */
using UnityEngine;
using System.Collections;

public class GPEvent
{
	public ChessmanComponent.Type type;
	public object sender;
	public Hashtable data;
	
	public GPEvent()
	{
	}

	public GPEvent(ChessmanComponent.Type eventType, object eventSender, Hashtable param)
	{
		this.type = eventType;
		this.sender = eventSender;
		this.data = param;
	}

	public override string ToString()
	{
		return string.Format("[GPEvent]{0}", type);
	}

}
