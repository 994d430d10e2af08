/// <summary>
/// Three check modes: ALWAYS is zero, ONNODE is one and ONPATH is two.
/// </summary>
public enum Event_CheckType
{
	ALWAYS,
	ONNODE,
	ONPATH
}
