/*
 * Back-button input handler for a DetailPanel: releasing a press hides the panel, and removal
 * drops the panel reference; other events are ignored.
 */
using UnityEngine;

public class UEHDetailPanelBackButton : IUIEventHandler
{
    DetailPanel _detailPanel;

    public UEHDetailPanelBackButton()
    {
    }

    public UEHDetailPanelBackButton(DetailPanel detailPanel)
    {
        _detailPanel = detailPanel;
    }

    #region IUIEventHandler implementation
    public void onClick(GameObject o)
    {

    }

    public void onPress(GameObject o, bool isDown)
    {
        // Acts on release, not on press down.
        if (!isDown)
            _detailPanel.hideDetail(o);
    }

    public void onLongPress(GameObject o)
    {

    }

    public void onSelect(GameObject o, bool selected)
    {

    }

    public void onDrag(GameObject o, Vector2 delta)
    {

    }

    public void onDrop(GameObject o, GameObject drop)
    {

    }

    public void willRemove(GameObject o)
    {
        // The handler stops holding the panel once it is removed.
        _detailPanel = null;
    }
    #endregion
}
