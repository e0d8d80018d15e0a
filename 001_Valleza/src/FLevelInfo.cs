using System.Collections.Generic;
using System.Xml;
using Valleza.Shared.Data;

/// <summary>
/// The player's progress on one campaign level: whether it is unlocked, owned or occupied, the
/// wins, and the building on it with its level, upgrade state and placed defenses.
/// </summary>
public class FLevelInfo : IBuildableContainer
{
	public enum LevelStates
	{
		Locked,
		Unlocked,
		Owned,
		Occupied
	}

	public enum LevelUpgradeState
	{
		None,
		UnderConstruction,
		Building
	}

	public string Key { get; set; }
	public LevelStates State { get; set; }
	public LevelUpgradeState UpgradeState { get; set; }
	public int Wins { get; set; }
	public string AggregateBuildableType { get; set; }
	public int BuildableLevel { get; set; }

	/// <summary>
	/// The name shown as the level's occupier when the server names none.
	/// </summary>
	public string FakeOccupier { get; set; }
	public List<BattlegroundPlacement> Defenses = new List<BattlegroundPlacement> ();

	/// <summary>
	/// The defenses an attacker destroyed, until they are rebuilt.
	/// </summary>
	public List<BattlegroundPlacement> DestroyedDefenses = new List<BattlegroundPlacement> ();

	public bool IsBuilding {
		get { return UpgradeState == LevelUpgradeState.Building; }
	}

	public bool IsUnderConstruction {
		get { return UpgradeState == LevelUpgradeState.UnderConstruction; }
	}

	public FLevelInfo (string key)
	{
		Key = key;
		AggregateBuildableType = string.Empty;
	}

	public void Save (XmlElement root)
	{
		root.AddChild ("Level", null, new object[] {
			"Key", Key,
			"State", State,
			"UpgradeState", UpgradeState,
			"Wins", Wins,
			"AggregateBuildableType", AggregateBuildableType,
			"BuildableLevel", BuildableLevel,
			"FakeOccupier", FakeOccupier ?? string.Empty,
		});
	}

	public static FLevelInfo Load (XmlElement root)
	{
		FLevelInfo info = new FLevelInfo (root.GetAttrib ("Key", string.Empty));
		info.State = root.GetAttrib ("State", LevelStates.Locked);
		info.UpgradeState = root.GetAttrib ("UpgradeState", LevelUpgradeState.None);
		info.Wins = root.GetAttrib ("Wins", 0);
		info.AggregateBuildableType = root.GetAttrib ("AggregateBuildableType", string.Empty);
		info.BuildableLevel = root.GetAttrib ("BuildableLevel", 0);
		info.FakeOccupier = root.GetAttrib ("FakeOccupier", string.Empty);
		return info;
	}

	/// <summary>
	/// The battleground's rating: one for each defense placed, and the card level of the hero on it.
	/// </summary>
	public int GetBattlegroundScore (string levelName, Dictionary<string, Valleza.Server.Data.FPlayerCard> cardsUnlocked)
	{
		int score = 0;
		foreach (BattlegroundPlacement placement in Defenses) {
			score++;
			FCard hero = FUtil.Valid (placement.HeroName) ? FApp.CardManager.GetCard (placement.HeroName) : null;
			Valleza.Server.Data.FPlayerCard card;
			if (hero != null && cardsUnlocked.TryGetValue (placement.HeroName, out card)) {
				score += hero.GetLevelForXP (card.XP);
			}
		}
		return score;
	}
}
