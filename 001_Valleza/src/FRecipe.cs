/// <summary>
/// A recipe the player collects and spends on upgrades: its name, the name shown for it and how
/// rare it is.
/// </summary>
public class FRecipe
{
	public enum RecipeRarity
	{
		Common = 0,
		Uncommon,
		Rare
	}

	public FRecipe (string name, RecipeRarity rarity)
	{
		Name = name;
		Rarity = rarity;
	}

	public string Name { get; protected set; }

	public RecipeRarity Rarity { get; protected set; }

	public string DisplayName
	{
		get { return FLoc.GetString ("Recipe." + Name); }
	}
}
