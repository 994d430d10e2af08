/// <summary>
/// Three values; LEFT and RIGHT share the numbers zero and one with SlideMode.
/// </summary>
public enum SlideButton
{
	LEFT,
	RIGHT,
	BOTH
}
