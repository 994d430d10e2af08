/// <summary>
/// Two editor actions, MODIFYAVATAR at zero and CHANGEAVATARPART at one, implicitly numbered.
/// </summary>
public enum EditorActionType
{
	MODIFYAVATAR,
	CHANGEAVATARPART
}
