/// <summary>
/// The two moods a customer can be in: happy or angry.
/// </summary>
public enum CUSTOMERMOOD
{
	HAPPY,
	ANGRY
}
