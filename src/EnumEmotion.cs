/// <summary>
/// A girl's mood (MyGirlInfo.Emotion). Mood 1 (peevish) takes her passenger bonus away and mood 2
/// (blocked) locks it; neither gives rewards. The screens name the moods in several ways, listed
/// here as aliases of the same values.
/// </summary>
public enum EnumEmotion
{
	NORMAL = 0,
	EMOTION_NORMAL = NORMAL,
	Normal = NORMAL,

	PEEVISH = 1,
	EMOTION_ANNOYED = PEEVISH,
	CHEER = PEEVISH,
	Love = PEEVISH,

	BLOCK = 2,
	EMOTION_BAD = BLOCK,
	EXTREME_CHEER = BLOCK,
	Nervous = BLOCK,

	HAPPY = 3,
	EMOTION_HAPPY = HAPPY,
	SAD = HAPPY,
	Naked = HAPPY,
}
