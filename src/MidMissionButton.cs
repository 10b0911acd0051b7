/*
 * A lobby middle button subclass that adds an icon sprite and three text labels.
 */
using UnityEngine;
using Quaritix;

public class MidMissionButton : LobbyMidButton
{
    public UISprite stateIcon;
    public UILabel mainLabel;
    public UILabel eventNameLabel;
    public UILabel remainTimeLabel;
}
