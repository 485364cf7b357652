/// <summary>
/// Eight screen outcomes or requests numbered from zero in declaration order.
/// </summary>
public enum ScreenState {
	Won,
	Lost,
	RestartMission,
	ExitMenuMap,
	ExitMenuMain,
	NewGame,
	NewOrders,
	ExitGame,
}
