using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Typed readers and writers for XML elements: attributes and child values read as the type of
/// their default, which a missing or unreadable value returns.
/// </summary>
public static class FXmlElementExtensions
{
	/// <summary>
	/// The attribute's text, or null when the element has no such attribute.
	/// </summary>
	public static string GetAttrib (this XmlElement root, string name)
	{
		if (root == null || !root.HasAttribute (name)) {
			return null;
		}
		return root.GetAttribute (name);
	}

	public static T GetAttrib<T> (this XmlElement root, string name, T defaultValue)
	{
		T value = defaultValue;
		root.GetAttrib (name, ref value);
		return value;
	}

	/// <summary>
	/// Sets value and returns true when the attribute is present and reads as T; else leaves it.
	/// </summary>
	public static bool GetAttrib<T> (this XmlElement root, string name, ref T value)
	{
		return TryParse (root.GetAttrib (name), ref value);
	}

	public static XmlElement GetChild (this XmlElement root, string name)
	{
		foreach (XmlNode node in root.ChildNodes) {
			if (node.NodeType == XmlNodeType.Element && node.Name == name) {
				return node as XmlElement;
			}
		}
		return null;
	}

	/// <summary>
	/// The text of the first child element with the name, read as T.
	/// </summary>
	public static T GetChildValue<T> (this XmlElement root, string name, T defaultValue)
	{
		XmlElement child = root.GetChild (name);
		T value = defaultValue;
		if (child != null) {
			TryParse (child.InnerText, ref value);
		}
		return value;
	}

	/// <summary>
	/// The child elements, in order.
	/// </summary>
	public static IEnumerable<XmlElement> Elements (this XmlElement root)
	{
		foreach (XmlNode node in root.ChildNodes) {
			XmlElement element = node as XmlElement;
			if (element != null) {
				yield return element;
			}
		}
	}

	public static void AddAttribute (this XmlElement root, string name, object value)
	{
		root.SetAttribute (name, ToText (value));
	}

	/// <summary>
	/// Sets the attributes given as name, value pairs.
	/// </summary>
	public static void AddAttributes (this XmlElement root, object[] attributePairs)
	{
		for (int i = 0; attributePairs != null && i + 1 < attributePairs.Length; i += 2) {
			root.AddAttribute (attributePairs [i].ToString (), attributePairs [i + 1]);
		}
	}

	/// <summary>
	/// Appends a child element with the value as its text (none when null) and the attributes
	/// given as name, value pairs.
	/// </summary>
	public static XmlElement AddChild (this XmlElement root, string name, object value = null, object[] attributePairs = null)
	{
		XmlElement child = root.OwnerDocument.CreateElement (name);
		if (value != null) {
			child.InnerText = ToText (value);
		}
		child.AddAttributes (attributePairs);
		root.AppendChild (child);
		return child;
	}

	static string ToText (object value)
	{
		return Convert.ToString (value, CultureInfo.InvariantCulture);
	}

	static bool TryParse<T> (string text, ref T value)
	{
		if (text == null) {
			return false;
		}
		Type type = typeof (T);
		try {
			if (type == typeof (string)) {
				value = (T)(object)text;
			} else if (type.IsEnum) {
				value = (T)Enum.Parse (type, text.Trim (), true);
			} else {
				value = (T)Convert.ChangeType (text.Trim (), type, CultureInfo.InvariantCulture);
			}
			return true;
		} catch (Exception) {
			return false;
		}
	}
}
