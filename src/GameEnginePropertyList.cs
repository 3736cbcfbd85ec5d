using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// Typed values (int, bool, string, date, nested list) by string key, stored as an XML property
/// list. Getters return the given default when the key is missing or holds another type. A key
/// with '/' that is not stored as it is reads through nested lists ("Ads/AskBecomeAProDialogSkips");
/// setters store the key as given.
/// </summary>
public class GameEnginePropertyList
{
	const string kDateFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";

	Dictionary<string, object> values = new Dictionary<string, object>();

	public ICollection<string> Keys
	{
		get { return values.Keys; }
	}

	object Find(string key)
	{
		object value;
		if (values.TryGetValue(key, out value))
		{
			return value;
		}
		int slash = key.IndexOf('/');
		if (slash > 0 && values.TryGetValue(key.Substring(0, slash), out value) && value is GameEnginePropertyList)
		{
			return ((GameEnginePropertyList)value).Find(key.Substring(slash + 1));
		}
		return null;
	}

	public int getInt(string key, int defaultValue)
	{
		object value = Find(key);
		return value is int ? (int)value : defaultValue;
	}

	public bool getBool(string key, bool defaultValue)
	{
		object value = Find(key);
		return value is bool ? (bool)value : defaultValue;
	}

	public string getString(string key, string defaultValue)
	{
		object value = Find(key);
		return value is string ? (string)value : defaultValue;
	}

	public GameEnginePropertyList getPropertyList(string key)
	{
		return Find(key) as GameEnginePropertyList;
	}

	public void setInt(string key, int value)
	{
		values[key] = value;
	}

	public void setBool(string key, bool value)
	{
		values[key] = value;
	}

	public void setString(string key, string value)
	{
		values[key] = value;
	}

	public void setDate(string key, DateTime value)
	{
		values[key] = value.ToUniversalTime();
	}

	public void setPropertyList(string key, GameEnginePropertyList value)
	{
		values[key] = value;
	}

	public void addInt(string key, int delta)
	{
		setInt(key, getInt(key, 0) + delta);
	}

	/// <summary>
	/// Writes the whole list as an XML property list; metaData is the given list written the same
	/// way (null when none is given).
	/// </summary>
	public bool GetBytes(out byte[] binary, out byte[] metaData, GameEnginePropertyList metaDataList)
	{
		binary = ToXml(this);
		metaData = metaDataList == null ? null : ToXml(metaDataList);
		return true;
	}

	/// <summary>
	/// Replaces the contents with the property list in data; false (contents kept) when the bytes
	/// are not a property list of the supported types.
	/// </summary>
	public bool LoadFromBytes(byte[] data)
	{
		try
		{
			XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };
			XDocument document = XDocument.Load(XmlReader.Create(new MemoryStream(data), settings));
			XElement root = document.Root;
			List<XElement> top = new List<XElement>(root.Elements());
			if (root.Name != "plist" || top.Count != 1)
			{
				return false;
			}
			GameEnginePropertyList list = (GameEnginePropertyList)FromXml(top[0]);
			values = list.values;
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	static byte[] ToXml(GameEnginePropertyList list)
	{
		XDocument document = new XDocument(new XElement("plist", new XAttribute("version", "1.0"), ToXml((object)list)));
		MemoryStream stream = new MemoryStream();
		using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
		{
			document.Save(writer);
		}
		return stream.ToArray();
	}

	static XElement ToXml(object value)
	{
		if (value is GameEnginePropertyList)
		{
			XElement dict = new XElement("dict");
			foreach (KeyValuePair<string, object> entry in ((GameEnginePropertyList)value).values)
			{
				dict.Add(new XElement("key", entry.Key), ToXml(entry.Value));
			}
			return dict;
		}
		if (value is int)
		{
			return new XElement("integer", ((int)value).ToString(CultureInfo.InvariantCulture));
		}
		if (value is bool)
		{
			return new XElement((bool)value ? "true" : "false");
		}
		if (value is DateTime)
		{
			return new XElement("date", ((DateTime)value).ToString(kDateFormat, CultureInfo.InvariantCulture));
		}
		return new XElement("string", (string)value);
	}

	// Throws on anything that is not one of the written types.
	static object FromXml(XElement element)
	{
		switch (element.Name.LocalName)
		{
		case "dict":
			GameEnginePropertyList list = new GameEnginePropertyList();
			List<XElement> items = new List<XElement>(element.Elements());
			if (items.Count % 2 != 0)
			{
				throw new FormatException("dict without value");
			}
			for (int i = 0; i < items.Count; i += 2)
			{
				if (items[i].Name != "key")
				{
					throw new FormatException("dict entry without key");
				}
				list.values[items[i].Value] = FromXml(items[i + 1]);
			}
			return list;
		case "integer":
			return int.Parse(element.Value, CultureInfo.InvariantCulture);
		case "true":
			return true;
		case "false":
			return false;
		case "string":
			return element.Value;
		case "date":
			return DateTime.ParseExact(element.Value, kDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}
		throw new FormatException("unsupported element " + element.Name);
	}
}
