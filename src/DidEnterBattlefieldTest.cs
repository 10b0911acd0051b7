/*
 * This component registers for DidEnterBattlefield while active and answers each such event with a
 * coroutine that only yields one frame. It overrides nothing else beyond calling the base
 * onAddToChessman.
 */
using System.Collections;

public class DidEnterBattlefieldTest : ChessmanComponent, IDidEnterBattlefield {
    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        yield return null;
    }

    protected override void _activate()
    {
        var api = GamePlayManager.instance;
        api.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        var api = GamePlayManager.instance;
        api.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }
}
