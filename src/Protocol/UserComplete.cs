public enum UserComplete
{
	CompleteIntroBattle = 1,
}
