public enum UserComplete
{
	// The prologue race played: the server sets it at the prologue's result (a new account's Completion is 1,
	// which starts the prologue at login), a bit that no tutorial step of EnumCompletion uses
	CompleteIntroBattle = 0x10000000,
}
