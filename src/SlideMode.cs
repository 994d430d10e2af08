/// <summary>
/// Two values, LEFT at zero and RIGHT at one, matching the first two of SlideButton.
/// </summary>
public enum SlideMode
{
	LEFT,
	RIGHT
}
