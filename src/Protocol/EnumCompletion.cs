/// <summary>
/// The tutorial steps: each is a bit of UserInfo.Completion, set once the step is done (GameData.IsTutorialType),
/// and the value of GameData.tutorialStep while it runs. A step goes by other names on the screens it passes
/// through and in TutorialData's conditions; those names share its bit. Zero is no step running.
/// </summary>
public enum EnumCompletion
{
	// No step running: what a screen sets when its tutorial ends
	NONE = 0,
	Complete = 0,
	Complete_Modify = 0,
	COMPLETE = 0,
	DONE = 0,
	EMPTYSTEP = 0,
	Actable = 0,
	HOME = 0,
	TUTORIAL_STEP_BEGIN = 0,
	TUTORIAL_COMPLETION_UI_COMMON = 0,
	TUTORIAL_SHOWCHARACTER = 0,
	CS_TEXT_TUTORIAL_FINISHED = 0,
	Tutorial_2date = 0,
	EnumCompletion_Memory = 0,
	// The battle map after a step, set by hand to 1
	TUTORIAL_BEGINNER = 1,
	// The nickname, once changed (OptionPopup)
	Nickname = 2,
	// Main screen: the opening script, then the race button
	INTRCSUBSCENEMULTISHOPNPC = 4,
	// Battle map: the tutorial race (a race of type TUTORIAL_RACE until done)
	TUTORIAL_RACESTART = 8,
	GIRLSELECT_VIEWTUTORIAL = 8,
	G_ZONE1_1 = 8,
	// Main screen: the opening script again, on a new start before race 12
	INTRCSHOWROOMNPCERASING = 32,
	G_ZONE1_12 = 32,
	// Main screen's race button, then race 11 on the battle map
	CLOSE_SHOP = 64,
	TUTORIAL_FIRSTRACE = 64,
	TUTORIAL_FIRSTRACERESULT = 64,
	G_ZONE1_5 = 64,
	// Battle map: race 11 cleared
	TUTORIAL_INFORMATIONRACE = 128,
	G_ZONE1_15 = 128,
	// Battle map: the opening of race 12, then the passenger
	GIRL_SELECT_TUTORIAL = 256,
	LS_GBC = 256,
	// Battle map: the passenger button (its lock)
	CHECK_PASSANGER = 512,
	TUTORIAL_INFORMATIONFIRSTGIRL = 512,
	PRACTICE_MATCH_ING_COMPLETION = 512,
	LS_GFC = 512,
	// Battle map: the boss race; opens mail and friends
	TUTORIAL_INFORMATIONBOSSRACE = 1024,
	MAILBOX = 1024,
	COMPLETION_TUTORIAL = 1024,
	G_ZONE1_16 = 1024,
	// Main screen: the date button (its lock), after race 14
	MAINGIRL_DATE_MEMORY = 2048,
	MODE_DATE_COMPLETION = 2048,
	SM = 2048,
	// Girls and date map: the first date
	CS_TEXT_TUTORIAL_1 = 4096,
	TextTutorial_5_date = 4096,
	// Main screen and garage: the car upgrade
	INTRCSHOWROOMBIDCARSHOP = 8192,
	MODE_PARTS_COMPLETION = 8192,
	TUTORIAL_CARMASTERY02 = 8192,
	SP = 8192,
	// Main screen: touching the main girl
	MAINGIRLCLICK = 16384,
	G_ZONE3_11 = 16384,
	// Main screen and store: the store (its car parts tab)
	OPEN_SHOP = 32768,
	TUTORIAL_STEP_OPEN_STORE = 32768,
	COMPLETION_SIMPLE_TUTORIAL = 32768,
	G_ZONE4_13 = 32768,
	// Battle map, main screen and inventory: using an item (the item button's lock)
	TUTORIAL_INVENTORYUSEMENU = 65536,
	INTRCSHOWROOMAVATAR = 65536,
	MODE_RACE_COMPLETION = 65536,
	G_ZONE3_14 = 65536,
	// Main screen and parts: the parts slot (the parts and collection buttons' locks), after zone 2's race 11
	INTRCSUBSCENEPARTSINVEN = 131072,
	Class = 131072,
	MODE_NUDE_COMPLETION = 131072,
	G_ZONE4_12 = 131072,
	// Parts: upgrading a part, then equipping it
	COMBINEPARTSSUCCESS = 262144,
	Upgrade = 262144,
	COMBINEPARTSFAILURE = 524288,
	TUTORIAL_COMPLETION_UI_MINIGAMEPARTS = 524288,
	// Girls and memories: the memory album
	CS_TEXT_TUTORIAL_2 = 1048576,
	CMP_READY_MEMORIAL = 1048576,
	// Girls and date map: the one-night date
	CS_TEXT_TUTORIAL_ONENIGHT = 2097152,
	Tutorial_2date_1 = 2097152,
	// Main screen, races and world tour
	WORLDTOUR = 4194304,
	BIT_4194304 = 4194304,
	TutorialWorldTour = 4194304,
	G_ZONE5_5 = 4194304,
	// Main screen, races and weekly race
	WEEKLY_EVENT = 8388608,
	BIT_8388608 = 8388608,
	WEEKLY_RACE_1 = 8388608,
	WEEKLY_RACE = 8388608,
	G_ZONE6_2 = 8388608,
	// Girls and fitting room: changing her dress
	CS_TEXT_TUTORIAL_CHANGEDRESS = 33554432,
	TUTORIAL_FITTINGROOM_CHANGEDRESSGUIDE = 33554432,
	// Battle map: changing the passenger girl
	TUTORIAL_GIRLBGMCHANGE = 67108864,
	TUTORIAL_pccc = 67108864,
	// Battle map: a race that unlocks a girl, in zone 2
	TUTORIAL_UNLOCKRACE = 134217728,
	SLOT_CLOSED_BATTLE = 134217728,
	G_ZONE1_29 = 134217728,
}
