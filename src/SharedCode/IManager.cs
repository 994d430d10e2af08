/// <summary>
/// Contract: Load takes file, root and item names; LoadItem builds a T from an id and an
/// XmlElement.
/// </summary>
public interface IManager<T>
{
	void Load(string filename, string rootName, string itemName);
	T LoadItem(int id, System.Xml.XmlElement element);
	void Get(int index);
}
