/*
 * Subscribes to the BattleEnd event while the component is active and drops the subscription on
 * deactivation. Each received event runs a coroutine that yields once and does nothing else.
 */
using UnityEngine;
using System.Collections;
using Quaritix;

public class BattleEndTest : ChessmanComponent, IBattleEnd
{

	#region implemented abstract members of ChessmanComponent
	
	public override void onAddToChessman (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman (chessman, data, sender);

	}
	
	public override IEnumerator onReceiveEvent (GPEvent e)
	{
		// Yields a single null step without reacting to the event.
		yield return null;
	}
	
	protected override void _activate()
	{
		GamePlayManager gpm = GamePlayManager.instance;
		gpm.eventCenter.register(Type.BattleEnd, this);

	}
	
	protected override void _deactivate()
	{
		GamePlayManager gpm = GamePlayManager.instance;
		gpm.eventCenter.unregister(Type.BattleEnd, this);
	}

	#endregion
}
