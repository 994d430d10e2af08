using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Singleton holding the data of one kind, keyed by the id attribute of its XML element.
/// </summary>
public class Manager<TData, TManager> where TManager : Manager<TData, TManager>, new()
{
	private static TManager sInstance;

	protected Dictionary<string, TData> mDataDictionary = new Dictionary<string, TData>();
	protected List<TData> mSortedList = new List<TData>();

	public static TManager Instance
	{
		get
		{
			if (sInstance == null) sInstance = new TManager();
			return sInstance;
		}
	}

	public Dictionary<string, TData> DataDictionary { get { return mDataDictionary; } }

	public List<TData> sortedList { get { return mSortedList; } }

	public void Load(string filename, string rootName, string itemName)
	{
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.Load(filename);
		XmlNodeList itemList = doc.SelectNodes(string.Format("/{0}/{1}", rootName, itemName));
		for (int i = 0; i < itemList.Count; i++)
		{
			XmlElement element = itemList[i] as XmlElement;
			string id = XMLHelper.QueryAttribute(element, "id");
			Add(id, LoadItem(id, element));
		}
	}

	/// Creates the item with its parameterless constructor and calls its Load(XmlElement).
	protected virtual TData LoadItem(string id, XmlElement element)
	{
		TData data = (TData)System.Activator.CreateInstance(typeof(TData), true);
		typeof(TData).GetMethod("Load", new System.Type[] { typeof(XmlElement) }).Invoke(data, new object[] { element });
		return data;
	}

	public void Add(string id, TData data)
	{
		if (mDataDictionary.ContainsKey(id)) mSortedList.Remove(mDataDictionary[id]);
		mDataDictionary[id] = data;
		mSortedList.Add(data);
	}

	public TData GetData(string id)
	{
		TData data;
		if (id == null || !mDataDictionary.TryGetValue(id, out data)) return default(TData);
		return data;
	}

	public TData Get(string id)
	{
		return GetData(id);
	}

	/// Instantiates the runtime object of an id once, caches it, then initializes it (Initialize may call Get again).
	protected TObject GetInstance<TObject>(string id, Dictionary<string, TObject> instances) where TObject : class
	{
		TObject instance;
		if (id == null) return null;
		if (instances.TryGetValue(id, out instance)) return instance;
		TData data = GetData(id);
		if (data == null) return null;
		instance = ((IData<TObject>)data).Instantiate();
		instances.Add(id, instance);
		IDynamicData dynamicData = instance as IDynamicData;
		if (dynamicData != null) dynamicData.Initialize();
		return instance;
	}
}
