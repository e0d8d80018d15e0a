using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A named set of customization categories that item types refer to, read from the customizations
/// file.
/// </summary>
public class FCustomization
{
	protected Dictionary<string, FCustomizationCategory> mCategories = new Dictionary<string, FCustomizationCategory> ();

	public string Name { get; set; }

	public static FCustomization CreateFromXml (XmlElement root)
	{
		FCustomization customization = new FCustomization ();
		customization.Name = root.GetAttrib ("Name");
		if (!FUtil.Valid (customization.Name)) {
			return null;
		}
		foreach (XmlElement element in root.SelectNodes ("Category")) {
			FCustomizationCategory category = FCustomizationCategory.CreateFromXml (element);
			if (category != null) {
				customization.mCategories [category.Name] = category;
			}
		}
		return customization;
	}

	public FCustomizationCategory GetCategory (string name)
	{
		return mCategories.Get (name);
	}
}
