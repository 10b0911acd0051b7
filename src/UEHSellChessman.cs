/// <summary>
/// Routes a tap on a DisplayChessman to the current page, taken as a PageSell, which toggles that
/// piece's selection. A long press posts a "show detail info" notification carrying the piece's
/// metadata under "chessmanData". The remaining events do nothing.
/// </summary>
public class UEHSellChessman : IUIEventHandler
{
    //////////////////////////////////////////////////////////
    // default handler
    //////////////////////////////////////////////////////////
    public void onClick(UnityEngine.GameObject o)
    {
        // Both the owned-piece data and its metadata are read from the tapped icon's
        // DisplayChessman.
        DisplayChessman displayChessman = o.GetComponent<DisplayChessman>();
        (LobbyManager.instance.getCurrentPage() as PageSell).toggleChessman(displayChessman.getChessData(), displayChessman.getChessmanData());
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
