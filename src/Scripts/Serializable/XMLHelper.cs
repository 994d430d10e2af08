/// <summary>
/// Reads typed values from XML attributes and looks up elements in an editor definition document
/// loaded from a zip archive. Each Query method follows one pattern: it checks that the attribute
/// exists, copies its raw text into the shared attributeTemp field, converts it, and sends failures
/// to the private error helpers. Those helpers either throw a wrapped exception or do nothing, so
/// the caller's default value stands. Load must run before any GetEditor method, because those
/// query the static editorDocument field that Load sets. The XmlNode overloads cast to XmlElement
/// and forward to the element versions.
/// </summary>
public static class XMLHelper
{
	/// <summary>
	/// Stays null until Load runs, so GetEditor lookups made before Load get a
	/// NullReferenceException.
	/// </summary>
	public static System.Xml.XmlNode editorDocument;
	
	/// <summary>
	/// Holds the raw text of the attribute most recently read by any Query method, so the catch
	/// blocks can pass it to the error helpers; every call shares it.
	/// </summary>
	private static string attributeTemp;

	/// <summary>
	/// A missing attribute and a FormatException both end in default(T) because their helpers are
	/// empty, while an XmlException is rethrown by ErrorXML, so the assignment after that call
	/// never runs.
	/// </summary>
	public static void QueryAttribute<T>(System.Xml.XmlElement element, string attributeName, out T value)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				// TConverter does the conversion; only a FormatException from it is caught here,
				// and any other exception type reaches the caller.
				value = TConverter.ChangeType<T>(attributeTemp);
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
				value = default(T);
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
			value = default(T);
		}
		catch(System.FormatException e)
		{
			ErrorFormat(e, typeof(T), attributeTemp);
			value = default(T);
		}
    }

	#region Enums
    /// <summary>
    /// Parsing ignores case, so "red" matches a member named Red. Unlike the returning overload,
    /// any non-XML exception, including the ArgumentException that Enum.Parse raises for an unknown
    /// name, goes to Error and is rethrown with the attribute name and raw value.
    /// </summary>
    public static void QueryEnumAttribute<EnumType>(System.Xml.XmlElement element, string attributeName, out EnumType value)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				value = (EnumType)System.Enum.Parse(typeof(EnumType), attributeTemp, true);
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
				value = default(EnumType);
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
			value = default(EnumType);
		}
		catch (System.Exception e)
		{
			Error(e, attributeName, attributeTemp);
			value = default(EnumType);
		}
	}

	/// <summary>
	/// An unknown name gives default(EnumType) instead of an exception: the ArgumentException from
	/// Enum.Parse is wrapped as a FormatException and handed to the empty ErrorFormat.
	/// </summary>
	public static EnumType QueryEnumAttribute<EnumType>(System.Xml.XmlElement element, string attributeName)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				return (EnumType)System.Enum.Parse(typeof(EnumType), attributeTemp, true);
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
		}
		catch(System.FormatException e)
		{
			ErrorFormat(e, typeof(EnumType), attributeTemp);
		}
		catch(System.ArgumentException e)
		{
			ErrorFormat(new System.FormatException(e.Message, e), typeof(EnumType), attributeTemp);
		}
		return default(EnumType);
	}

	/// <summary>
	/// The as cast passes a node that is not an XmlElement on as null.
	/// </summary>
	public static void QueryEnumAttribute<EnumType>(System.Xml.XmlNode element, string attributeName, out EnumType value)
	{
		QueryEnumAttribute<EnumType>(element as System.Xml.XmlElement, attributeName, out value);
	}
	#endregion

	#region Other interface
	public static void Load(Ionic.Zip.ZipFile zip, string filename)
	{
		// The using block disposes the entry's reader stream once parsing ends.
		using (Ionic.Crc.CrcCalculatorStream stream = zip[filename].OpenReader()) 
		{
			try
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				// With no resolver, the parser does not fetch external DTDs or entities that the
				// document references.
				doc.XmlResolver = null;
				doc.Load(stream);
				// FirstChild may be the XML declaration rather than the root element; the
				// GetEditor queries still work because their XPath starts with "/" and is
				// evaluated from the document root whatever the context node.
				editorDocument = doc.FirstChild;
			}
			finally
			{
			}
		}
	}

	public static void QueryAttribute(System.Xml.XmlElement element, string attributeName, out bool value)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				// bool.Parse accepts "true" or "false" in any case and ignores surrounding
				// whitespace; "1" or "yes" throws FormatException and yields false.
				value = bool.Parse(attributeTemp);
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
				value = default(bool);
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
			value = default(bool);
		}
		catch(System.FormatException e)
		{
			ErrorFormat(e, typeof(bool), attributeTemp);
			value = default(bool);
		}
	}

	public static bool QueryBoolAttribute(System.Xml.XmlElement element, string attributeName)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				return bool.Parse(attributeTemp);
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
		}
		catch(System.FormatException e)
		{
			ErrorFormat(e, typeof(bool), attributeTemp);
		}
		return default(bool);
	}

	public static void QueryAttribute(System.Xml.XmlElement element, string attributeName, out int value)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				// int.Parse uses the current culture. A number outside int range, such as
				// 3000000000, throws OverflowException, which no catch here handles, so it reaches
				// the caller.
				value = int.Parse(attributeTemp);
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
				value = default(int);
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
			value = default(int);
		}
		catch(System.FormatException e)
		{
			ErrorFormat(e, typeof(int), attributeTemp);
			value = default(int);
		}
	}

	/// <summary>
	/// Declared as an extension, so it can be called as element.QueryIntAttribute(name).
	/// </summary>
	public static int QueryIntAttribute(this System.Xml.XmlElement element, string attributeName)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				// As in the out overload, an OverflowException is not caught and reaches the
				// caller.
				return int.Parse(attributeTemp);
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
		}
		catch(System.FormatException e)
		{
			ErrorFormat(e, typeof(int), attributeTemp);
		}
		return default(int);
	}

	public static void QueryAttribute(System.Xml.XmlElement element, string attributeName, out float value)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				// The invariant culture makes "1.5" read as 1.5 on any system locale;
				// NumberStyles.Float excludes thousands separators, so "1,5" throws
				// FormatException and gives 0.
				value = float.Parse(attributeTemp, 
	                                System.Globalization.NumberStyles.Float, 
	                                System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
				value = default(float);
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
			value = default(float);
		}
		catch(System.FormatException e)
		{
			ErrorFormat(e, typeof(float), attributeTemp);
			value = default(float);
		}
	}

	public static float QueryFloatAttribute(System.Xml.XmlElement element, string attributeName)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				return float.Parse(attributeTemp, 
	                                           System.Globalization.NumberStyles.Float, 
	                                           System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
		}
		catch(System.FormatException e)
		{
			ErrorFormat(e, typeof(float), attributeTemp);
		}
		return default(float);
	}

	/// <summary>
	/// A missing attribute and a present but empty one both yield string.Empty, so callers cannot
	/// tell them apart.
	/// </summary>
	public static void QueryAttribute(this System.Xml.XmlElement element, string attributeName, out string value)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				value = attributeTemp;
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
				value = string.Empty;
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
			value = string.Empty;
		}
	}

	/// <summary>
	/// GetEditorEnumElementValue calls this returning form.
	/// </summary>
	public static string QueryAttribute(this System.Xml.XmlElement element, string attributeName)
	{
		try
		{
			if(element.HasAttribute(attributeName))
			{
				attributeTemp = element.GetAttribute(attributeName);
				return attributeTemp;
			}
			else
			{
				ErrorAttributeNotFound(element, attributeName);
			}
		}
		catch(System.Xml.XmlException e)
		{
			ErrorXML(e, attributeName);
		}
		return string.Empty;
	}

	/// <summary>
	/// These four overloads rely on the as cast, so a node that is not an element reaches the
	/// element version as null.
	/// </summary>
	public static void QueryAttribute(System.Xml.XmlNode element, string attributeName, out bool value)
	{
		QueryAttribute(element as System.Xml.XmlElement, attributeName, out value);
	}

	public static void QueryAttribute(System.Xml.XmlNode element, string attributeName, out int value)
	{
		QueryAttribute(element as System.Xml.XmlElement, attributeName, out value);
	}

	public static void QueryAttribute(System.Xml.XmlNode element, string attributeName, out float value)
	{
		QueryAttribute(element as System.Xml.XmlElement, attributeName, out value);
	}

	public static void QueryAttribute(System.Xml.XmlNode element, string attributeName, out string value)
	{
		QueryAttribute(element as System.Xml.XmlElement, attributeName, out value);
	}

	#region Editor Action

	public static System.Xml.XmlElement GetActionElement(System.Xml.XmlElement elementInDocument, int actionId, string rootName)
	{
		// The XPath is absolute, so the search starts from the root of elementInDocument's
		// document; for rootName "Level" and actionId 3 the path is
		// "/Level/data/actions/action[@id='3']". The result is null when nothing matches or the
		// match is not an element.
		return elementInDocument.SelectSingleNode(string.Format("/{0}/data/actions/action[@id='{1}']", rootName, actionId)) as System.Xml.XmlElement;
	}

	public static System.Xml.XmlElement GetEditorEnumElement(string element, int actionId)
	{
		return editorDocument.SelectSingleNode(string.Format("/Editor/{0}/enums/enum[@id='{1}']", element, actionId)) as System.Xml.XmlElement;
	}
	public static System.Xml.XmlElement GetEditorElement(string element)
	{
		return editorDocument.SelectSingleNode(string.Format("/Editor/{0}", element)) as System.Xml.XmlElement;
	}

	public static string GetEditorEnumElementValue(string element, int actionId, int valueId)
	{
		// For element "Unit", actionId 2 and valueId 5 the path is
		// "/Editor/Unit/enums/enum[@id='2']/value[@id='5']".
		System.Xml.XmlElement value = editorDocument.SelectSingleNode(string.Format("/Editor/{0}/enums/enum[@id='{1}']/value[@id='{2}']", element, actionId, valueId)) as System.Xml.XmlElement;
		// A missing value node gives string.Empty rather than null, the same result as a missing
		// "value" attribute.
		return (value != null) ? QueryAttribute(value, "value") : string.Empty;
	}

	public static System.Xml.XmlElement GetEditorActionElement(string element, int actionId)
	{
		return editorDocument.SelectSingleNode(string.Format("/Editor/{0}/actions/action[@id='{1}']", element, actionId)) as System.Xml.XmlElement;
	}

	public static System.Xml.XmlElement GetEditorConditionElement(string element, int actionId)
	{
		return editorDocument.SelectSingleNode(string.Format("/Editor/{0}/conditions/condition[@id='{1}']", element, actionId)) as System.Xml.XmlElement;
	}
	#endregion



	/// <summary>
	/// Always throws, so an XmlException from any Query method propagates with the attribute name
	/// and the original line and position; the default assignments after its calls do not run.
	/// </summary>
	private static void ErrorXML(System.Xml.XmlException e, string attribute)
	{
		throw new System.Xml.XmlException( string.Format("Failed to load {0} attribute", attribute), e, e.LineNumber, e.LinePosition);
	}

	/// <summary>
	/// Empty body: a missing attribute is not reported, and callers receive the default value.
	/// </summary>
	private static void ErrorAttributeNotFound(System.Xml.XmlElement element, string attribute)
	{
	}


	/// <summary>
	/// Only the out enum overload calls this; it wraps any exception with the attribute name and
	/// the raw text.
	/// </summary>
	private static void Error(System.Exception e, string attribute, string value)
	{
		throw new System.Exception(string.Format("Failed to load {0} attribute \n value : {1}", attribute, value), e);
	}

	/// <summary>
	/// Empty body: a conversion failure is swallowed and the caller keeps the default value.
	/// </summary>
	private static void ErrorFormat(System.FormatException e, System.Type type, string value)
	{		
	}
	#endregion
}
