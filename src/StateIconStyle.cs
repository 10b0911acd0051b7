/// <summary>
/// The mark on a lobby button: nothing, new, or cleared. The values run in the order of
/// MissionPostman.ButtonTag, so a mission tag casts to its mark.
/// </summary>
public enum StateIconStyle {
	None,
	New,
	Clear,
}
