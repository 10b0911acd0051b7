/// <summary>
/// Plays the confirm sound and opens the special smelt dialog on the current page, taken as a
/// PageSpecialSmelt, for the tapped target. A long press posts a "show detail info" notification
/// carrying the piece's metadata under "chessmanData". The remaining events do nothing.
/// </summary>
public class UEHSpecialSmeltChessman : IUIEventHandler
{
    //////////////////////////////////////////////////////////
    // default handler
    //////////////////////////////////////////////////////////
    public void onClick(UnityEngine.GameObject o)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.playConfirmSound();
        // Only the metadata is passed, because these icons are filled with null owned-piece data.
        DisplayChessman displayChessman = o.GetComponent<DisplayChessman>();
        (lm.getCurrentPage() as PageSpecialSmelt).showSpecialSmeltDialog(displayChessman.getChessmanData());
    }
    
    public void onPress(UnityEngine.GameObject o, bool isDown){}
    
    public void onLongPress(UnityEngine.GameObject o)
    {
        DisplayChessman displayChessman = o.GetComponent<DisplayChessman>();
        
        System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object>();
        param.Add("chessmanData", displayChessman.getChessmanData());
        
        Quaritix.NotificationCenter.DefaultCenter().postNotification("show detail info", null, param);
    }

    public void onSelect(UnityEngine.GameObject o, bool selected){}

    public void onDrag(UnityEngine.GameObject o, UnityEngine.Vector2 delta){}
    public void onDrop(UnityEngine.GameObject o, UnityEngine.GameObject drop){}
    public void willRemove(UnityEngine.GameObject o){}
}
