/*
 * Loads each Rules item by constructing it with its id and calling Load on its element, instead of
 * the base manager's reflection path.
 */
using System.Xml;

public class RuleManager : Manager<Rules, RuleManager>
{
    protected override Rules LoadItem(string id, XmlElement element)
    {
        Rules rules = new Rules(id);
        rules.Load(element);
        return rules;
    }
}
