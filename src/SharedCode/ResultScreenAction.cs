/// <summary>
/// Three values: OnBegin is zero, OnScreenEntrance is one and OnEnd is two.
/// </summary>
public enum ResultScreenAction
{
	OnBegin,
	OnScreenEntrance,
	OnEnd,
}
