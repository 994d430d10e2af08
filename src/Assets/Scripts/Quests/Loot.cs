/// <summary>
/// Names a loot item and how many uses it has.
/// </summary>
public class Loot
{
	public string ID, Label;
	public int Uses;
	
	public Loot(string id, string label, int uses)
	{
		ID = id;
		Label = label;
		Uses = uses;
	}
}
