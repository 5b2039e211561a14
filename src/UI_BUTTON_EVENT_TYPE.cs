/// <summary>
/// Battle HUD button events passed to BattleManager.UIButtonEvent.
/// </summary>
public enum UI_BUTTON_EVENT_TYPE
{
	PressStart,
	ReleaseStart,
	ClickBooster,
	PressDrift,
	ReleaseDrift,
	PressDriftRight,
	ReleaseDriftRight,
	PressDriftLeft,
	ReleaseDriftLeft,
}
