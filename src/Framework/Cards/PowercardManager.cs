/*
 * Builds each power card item through PowerCardBase.Create from its XML element.
 */
using System.Xml;

public class PowercardManager : Manager<PowerCardBase, PowercardManager>
{
    protected override PowerCardBase LoadItem(string id, XmlElement element)
    {
        return PowerCardBase.Create(element);
    }
}
