using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

public class StringTable
{
    public static StringTable Instance
    {
        get { return sInstance; }
    }

    // <Strings language="..."><String id="..." text="..."/></Strings>; a later file adds to the earlier ones
    public void Load(string filename)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(filename);
        mLanguage = doc.DocumentElement.GetAttribute("language");
        foreach (XmlElement element in doc.SelectNodes("/Strings/String"))
        {
            mStrings[element.GetAttribute("id")] = element.GetAttribute("text");
        }
    }

    // the text as written, with its html tags, for TextFieldMesh; a key that the table lacks stands for itself
    public string GetStringWithTags(string id)
    {
        string text;
        return mStrings.TryGetValue(id, out text) ? text : id;
    }

    public string GetString(string id, params object[] args)
    {
        string text = Regex.Replace(GetStringWithTags(id).Replace("<BR/>", "\n"), "<[^>]+>", "");
        return args.Length > 0 ? string.Format(text, args) : text;
    }

    public string GetCurrentLanguage()
    {
        return mLanguage;
    }

    private static readonly StringTable sInstance = new StringTable();

    private Dictionary<string, string> mStrings = new Dictionary<string, string>();
    private string mLanguage;
}
