// Names of the runic types that the AI tests
public static class RunicType
{
	public const string Fear = "FEAR";
	public const string Poison = "POISON";
}
