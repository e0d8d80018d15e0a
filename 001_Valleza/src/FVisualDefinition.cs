using System.Xml;

/// <summary>
/// How a definition is drawn, read from its Visual element: the sprite to show.
/// </summary>
public class FVisualDefinition
{
	public string Sprite { get; set; }

	public static FVisualDefinition CreateFromXmlNode (XmlElement root)
	{
		FVisualDefinition definition = new FVisualDefinition ();
		definition.Sprite = root.GetAttrib ("Sprite", string.Empty);
		if (FUtil.Valid (definition.Sprite) && !definition.Sprite.Contains (".png")) {
			definition.Sprite += ".png";
		}
		return definition;
	}

	/// <summary>
	/// A sprite of the visual, for a screen to place.
	/// </summary>
	public FNode AllocateNode ()
	{
		return new FSprite (Sprite);
	}

	public static void ReleaseNode (FNode node)
	{
		if (node != null) {
			node.RemoveFromContainer ();
		}
	}
}
