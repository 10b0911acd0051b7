/*
 * Registers for DidEnterGraveyard while active. On each event it stops at once if the sender is
 * another chessman, or waits a single frame if the sender is its own chessman. It changes no
 * state, and its onAddToChessman only forwards to the base.
 */
using System.Collections;

public class DidEnterGraveyardTest : ChessmanComponent , IDidEnterGraveyard
{
    public DidEnterGraveyardTest()
    {
    }
    
    // AddonBase
    public override void onAddToChessman ( Chessman chessman , object data , IAddonSender sender )
    {
        base.onAddToChessman(chessman , data , sender);
    }

    // ChessmanAddon
    public override IEnumerator onReceiveEvent ( GPEvent e )
    {
        Chessman who = e.sender as Chessman;

        // yield break ends the coroutine without the one-frame wait that the own-chessman path
        // takes.
        if (who != _chessman) yield break;
        
        yield return null;
    }

    // ChessmanComponent
    protected override void _activate ()
    {
        GamePlayManager component = GamePlayManager.instance;
        component.eventCenter.register(Type.DidEnterGraveyard, this);
    }

    protected override void _deactivate ()
    {
        GamePlayManager component = GamePlayManager.instance;
        component.eventCenter.unregister(Type.DidEnterGraveyard, this);
    }
}
