/*
 * Holds one NPC definition read from an XML element: string keys for its name and alternate name,
 * texture names, and parallel lists of ware ids and their total use counts. Export writes the
 * name, and the alternate name when the string table has text for it, as spreadsheet rows.
 * Instantiate builds an NPC from this data.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using SmartXLS;

public class NPCData : IData<NPC>
{
	private string mId;
	private string mTexture;
	private string mLocaleName;
	private string mLocaleAltName;
	/// <summary>
	/// Parallel to mWaresUses: index i in both lists comes from the same object element.
	/// </summary>
	private List<string> mWares;
	private List<string> mWaresUses;
	private string mNpcTexture;
	private string mAtlNpcTexture;
	
	public string Texture
	{
		get { return mTexture; }
	}
	
	public string LocaleName
	{
		get { return mLocaleName; }
	}
	
	public string LocaleAltName
	{
		get { return mLocaleAltName; }
	}

	public List<string> Wares
	{
		get { return mWares; }
	}
	
	public List<string> WaresUses
	{
		get { return mWaresUses; }
	}

	public string NpcTexture
	{
		get {return mNpcTexture;} 
	}

	public string AtlNpcTexture
	{
		get { return mAtlNpcTexture;}
	}
	public void Load(XmlElement element)
	{
		try
		{
			mId = XMLHelper.QueryAttribute(element, "id");
			mLocaleName = XMLHelper.QueryAttribute(element, "Name");
			mLocaleAltName = XMLHelper.QueryAttribute(element, "AltName");
			mTexture = XMLHelper.QueryAttribute(element, "Texture");
			mNpcTexture = XMLHelper.QueryAttribute(element, "npcPicture");
			mAtlNpcTexture = XMLHelper.QueryAttribute(element, "npcPicture2");
			
			mWares = new List<string>();
			mWaresUses = new List<string>();
			XmlNodeList wareElements = element.SelectNodes("object");
			for (int i = 0; i < wareElements.Count; i++)
			{
				mWares.Add(XMLHelper.QueryAttribute(wareElements[i] as XmlElement, "id"));
				// XmlElement.GetAttribute returns an empty string for a missing attribute, which
				// the next check replaces with "1".
				mWaresUses.Add((wareElements[i] as XmlElement).GetAttribute("totalUse"));
				
				if (mWaresUses[i] == null || mWaresUses[i] == string.Empty)
				{
					mWaresUses[i] = "1";
				}
			}
		}
		catch (Exception)
		{
			GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
		}
	}
	
	public void Export(WorkBook sheet)
	{
		ExcelHelper.AddRow(sheet, new string[] {mLocaleName, "NPC Name", StringTable.Instance.GetString(mLocaleName)});
		// The alternate identity row is written only when the string table gives non-empty text
		// for its key.
		if (StringTable.Instance.GetString(mLocaleAltName) != string.Empty)
		{
			ExcelHelper.AddRow(sheet, new string[] {mLocaleAltName, "Alternate Identity", StringTable.Instance.GetString(mLocaleAltName)});
		}
	}
	
	public NPC Instantiate()
	{
		return new NPC(this);
	}
}
