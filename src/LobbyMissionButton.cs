using System;
using UnityEngine;

/// <summary>
/// A mission group row: the group's name, the icon of its style, its mark (new, cleared), the
/// name of an event running now and, for a group open for a limited time, the time left.
/// </summary>
public class LobbyMissionButton : MidMissionButton {
	/// <summary>
	/// The group's look, as the mission data names it.
	/// </summary>
	public enum IconStyle {
		Normal,
		Special,
		Event,
	}

	public UISprite icon;

	PlayerMissionData.MissionGroupData groupData;

	public void useGroupData(PlayerMissionData.MissionGroupData data, MissionPostman.MissionType missionType) {
		DCLocalization l10n = DCLocalization.instance;
		groupData = data;

		mainLabel.text = l10n.Get(data.groupName);
		icon.spriteName = "mission " + data.buttonStyle.ToString().ToLower();
		setStateIcon(stateIcon, (StateIconStyle)MissionPostman.instance.getGroupTag(missionType, data.groupId));

		PlayerMissionData.MissionEvent missionEvent = data.getCurrentEvent();
		NGUITools.SetActiveSelf(eventNameLabel.gameObject, missionEvent != null);
		if (missionEvent != null) {
			eventNameLabel.text = l10n.Get(missionEvent.name);
		}

		// A group open for good gives -1.
		int remainSeconds = data.getRemainOpenSeconds();
		NGUITools.SetActiveSelf(remainTimeLabel.gameObject, remainSeconds >= 0);
		if (remainSeconds >= 0) {
			remainTimeLabel.text = l10n.Get("lbl_remain_time").Replace("{time}", clockText(TimeSpan.FromSeconds(remainSeconds)));
		}
	}

	public PlayerMissionData.MissionGroupData getGroupData() {
		return groupData;
	}
}
