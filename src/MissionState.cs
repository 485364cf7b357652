/// <summary>
/// Mission phases numbered zero to five in declaration order.
/// </summary>
public enum MissionState {
	BRIEFING_OR_ARMORY,
	TUTORIAL,
	BEFORE_FIRST_WAVE,
	PLAYING,
	VICTORIOUS,
	DEFEATED,
}
