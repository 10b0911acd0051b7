/*
 * Controls the lobby's bottom tab bar: it marks one tab selected, disables or enables all tabs,
 * and tweens the bar between its active and inactive positions.
 */
using UnityEngine;

public class LobbyBottomFrame : DCBase
{
    public enum TabNames
    {
        Dungeon,
        Team,
        Chesspieces,
        Friends,
        Gem,
        Preference,
        None
    }

    public Vector3 inactivePosition;
    public Vector3 activePosition;
    public LobbyBottomTab [] tabs;

    private float animateDuration = 0.4f;

    public int selectTab( TabNames tabName )
    {
        // The enum value is used as an array index, so tabs must be ordered like TabNames; None is
        // 6, so it deselects every tab while the array has six or fewer entries.
        int id = (int)tabName;
        for (int i = 0; i < tabs.Length; i++)
        {
            if( i == id )
            {
                tabs[i].selected = true;
            } else
            {
                tabs[i].selected = false;
            }
        }

        return id;
    }

    public void disableAllTabs()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].disabled = true;
        }
    }

    public void enableAllTabs()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].disabled = false;
        }
    }

    public float show()
    {
        TweenPosition tween = DCTweenPosition.Begin( gameObject, animateDuration, this.activePosition );
        tween.method = UITweener.Method.EaseOut;
        // Returning the 0.4-second duration lets callers wait for the tween to finish.
        return animateDuration;
    }

    public float hide()
    {
        TweenPosition tween = DCTweenPosition.Begin(gameObject, animateDuration, this.inactivePosition);
        tween.method = UITweener.Method.EaseOut;
        return animateDuration;
    }
}
