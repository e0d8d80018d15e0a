using System.Collections.Generic;

/// <summary>
/// One side in a level. Here only what the card definitions ask of it: whether it is the human
/// player, the XP of its cards, the card levels already applied to it and what their effects add; the battle fills in the
/// rest.
/// </summary>
public class FPlayer
{
	public enum Types
	{
		Human,
		AI,
		World
	}

	public Types Type { get; set; }

	public bool IsHuman {
		get { return Type == Types.Human; }
	}

	/// <summary>
	/// The XP of each card the player plays with, by card name.
	/// </summary>
	public Dictionary<string, int> CardXP = new Dictionary<string, int> ();

	/// <summary>
	/// What upgrade effects add to the stats of item types, by "Target.Stat".
	/// </summary>
	public Dictionary<string, float> Modifiers = new Dictionary<string, float> ();

	public HashSet<FCardLevel> AppliedCardLevels = new HashSet<FCardLevel> ();

	public virtual int GetCardXP (string cardName)
	{
		return CardXP.Get (cardName);
	}

	/// <summary>
	/// Each copy of a card that a player collects adds one to its XP, so the count is the XP.
	/// </summary>
	public virtual int GetCardCount (string cardName)
	{
		return GetCardXP (cardName);
	}
}
