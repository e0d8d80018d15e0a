using System.Xml;

/// <summary>
/// An item of the game's store, in a category; one sold for money names its app store pack.
/// </summary>
public class FStoreItem
{
	public string Name { get; protected set; }

	public string IAPName { get; protected set; }

	public static FStoreItem CreateFromXml (XmlElement element)
	{
		FStoreItem item = new FStoreItem ();
		item.Name = element.GetAttrib ("Name");
		item.IAPName = element.GetAttrib ("IAPName", string.Empty);
		return item;
	}
}
