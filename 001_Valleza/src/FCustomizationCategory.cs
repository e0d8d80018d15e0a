using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One customization category: its options and the one used when the player has chosen none
/// (the first option unless Default names another).
/// </summary>
public class FCustomizationCategory
{
	public string Name { get; set; }
	public string DefaultOption { get; set; }
	public List<string> Options = new List<string> ();

	public static FCustomizationCategory CreateFromXml (XmlElement root)
	{
		FCustomizationCategory category = new FCustomizationCategory ();
		category.Name = root.GetAttrib ("Name");
		if (!FUtil.Valid (category.Name)) {
			return null;
		}
		foreach (XmlElement element in root.SelectNodes ("Option")) {
			category.Options.Add (element.GetAttrib ("Name", string.Empty));
		}
		category.DefaultOption = root.GetAttrib ("Default", category.Options.Count > 0 ? category.Options [0] : null);
		return category;
	}
}
