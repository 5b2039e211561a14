/// <summary>The phases of the race tutorial, in the order it goes through them.</summary>
public enum TUTORIAL_PHASE
{
	TUTORIAL_00_LOADING,
	TUTORIAL_00_START,
	TUTORIAL_01_DRIFT1,
	TUTORIAL_02_DRIFT2,
	TUTORIAL_03_DRIFT3,
	TUTORIAL_04_NITRO,
	TUTORIAL_05_DRIFT4,
	TUTORIAL_06_GOAL,
	TUTORIAL_07_END,
}
