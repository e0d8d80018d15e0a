using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Readers and writers for the attributes and child elements of the XML definitions.
/// </summary>
public static class FXmlElementExtensions {
	/// <summary>
	/// The attribute's text, or null when the element has no such attribute.
	/// </summary>
	public static string GetAttrib (this XmlElement root, string name) {
		XmlAttribute attribute = root.GetAttributeNode (name);
		return attribute == null ? null : attribute.Value;
	}

	/// <summary>
	/// The attribute read as T, or defaultValue when it is missing or does not parse.
	/// </summary>
	public static T GetAttrib<T> (this XmlElement root, string name, T defaultValue) {
		T value = defaultValue;
		root.GetAttrib (name, ref value);
		return value;
	}

	/// <summary>
	/// Sets value and returns true when the attribute is there and parses as T; else leaves value as it is.
	/// </summary>
	public static bool GetAttrib<T> (this XmlElement root, string name, ref T value) {
		string text = root.GetAttrib (name);
		if (text == null) {
			return false;
		}
		try {
			Type type = typeof (T);
			value = (T)(type.IsEnum ? Enum.Parse (type, text, true) : Convert.ChangeType (text.Trim (), type, CultureInfo.InvariantCulture));
			return true;
		} catch (Exception) {
			return false;
		}
	}

	/// <summary>
	/// The child elements, in order.
	/// </summary>
	public static IEnumerable<XmlElement> Elements (this XmlElement root) {
		foreach (XmlNode node in root.ChildNodes) {
			XmlElement element = node as XmlElement;
			if (element != null) {
				yield return element;
			}
		}
	}

	/// <summary>
	/// Sets attributes from name and value pairs: "Name", value, "Other", value, ...
	/// </summary>
	public static void AddAttributes (this XmlElement root, params object[] attributePairs) {
		for (int i = 0; i + 1 < attributePairs.Length; i += 2) {
			root.SetAttribute (attributePairs[i].ToString (), Convert.ToString (attributePairs[i + 1], CultureInfo.InvariantCulture));
		}
	}
}
