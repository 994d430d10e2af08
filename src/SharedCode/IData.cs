/*
 * Contract pairing Load from an XmlElement with Instantiate, which returns a T.
 */
using System.Xml;

public interface IData<T>
{
	void Load(XmlElement element);
	T Instantiate();
}
