/// <summary>
/// Registers for BattleStart events while active and unregisters on deactivation, but its handler
/// only yields once, so receiving the event changes nothing.
/// </summary>
public class BattleStartTest : ChessmanComponent, IBattleStart {
	public BattleStartTest() {
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
	}

	public override System.Collections.IEnumerator onReceiveEvent(GPEvent e) {
		// Yielding null ends the coroutine after one frame.
		yield return null;
	}

	protected override void _activate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}

	protected override void _deactivate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}
}
