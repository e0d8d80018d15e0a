/*
 * Parses weighted card entries and requirements from a loot table element, then Evaluate appends
 * drawn cards to the caller's list. Every requirement must pass first. Each roll then picks one
 * card with odds proportional to its weight.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A named table of weighted cards, rolled Rolls times when its requirements pass.
/// </summary>
public class FLootTable
{
	protected List<FCard> mCards = new List<FCard> ();
	protected List<int> mWeights = new List<int> ();
	protected List<FLootRequirement> mRequirements = new List<FLootRequirement> ();
	protected int mTotalWeight;

	public string Name { get; set; }
	public int Rolls { get; set; }

	/// <summary>
	/// Card entries whose card is not loaded are dropped.
	/// </summary>
	public bool LoadXml (XmlElement root)
	{
		Rolls = root.GetAttrib ("Rolls", 1);
		foreach (XmlNode node in root.ChildNodes) {
			XmlElement element = node as XmlElement;
			if (element == null) {
				continue;
			}
			if (element.Name == "Card") {
				FCard card = FApp.CardManager.GetCard (element.GetAttrib ("Name"));
				int weight = element.GetAttrib ("Weight", 1);
				if (card != null && weight > 0) {
					mCards.Add (card);
					mWeights.Add (weight);
					mTotalWeight += weight;
				}
			} else if (element.Name == "Require") {
				FLootRequirement requirement = FLootRequirement.CreateFromXml (element);
				if (requirement != null) {
					mRequirements.Add (requirement);
				}
			}
		}
		return true;
	}

	public void Evaluate (FLootContext context, List<FCard> cards, FRandom random)
	{
		foreach (FLootRequirement requirement in mRequirements) {
			if (!requirement.Evaluate (context)) {
				// A single failing requirement stops the roll, and no cards are added.
				return;
			}
		}
		// A zero total weight, meaning no card loaded, skips every roll.
		for (int roll = 0; roll < Rolls && mTotalWeight > 0; roll++) {
			int pick = random.RangeIntExclusive (0, mTotalWeight);
			for (int i = 0; i < mCards.Count; i++) {
				// The pick walks through the cumulative weights. For weights 3 and 1 (total 4),
				// picks 0 to 2 drop below zero at the first card. Pick 3 becomes 0 and then -1,
				// which gives the second card.
				pick -= mWeights [i];
				if (pick < 0) {
					cards.Add (mCards [i]);
					break;
				}
			}
		}
	}
}
