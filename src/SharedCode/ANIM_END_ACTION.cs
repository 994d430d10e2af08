/// <summary>
/// Three choices numbered zero to two, with Do_Nothing as the default value.
/// </summary>
public enum ANIM_END_ACTION
{
	Do_Nothing,
	Revert_To_Static,
	Play_Default_Anim
}
