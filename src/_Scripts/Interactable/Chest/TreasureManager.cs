/*
 * Turns an XML element into a Treasure: created by id, then loaded from it.
 */
using System.Xml;

public class TreasureManager : Manager<Treasure, TreasureManager>
{
	protected override Treasure LoadItem(string id, XmlElement element)
	{
		Treasure treasure = new Treasure(id);
		treasure.Load(element);
		return treasure;
	}
}
