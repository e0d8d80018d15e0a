using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world map of the campaign's levels. It moves its focus to a level, and tells the map's
/// nodes when what they show has changed. The map (Data/WorldMap) is built when the page first
/// shows: each level's model on it carries the level's territory.
/// </summary>
public class FPageMetaMap : FUIPage
{
	public event System.Action RefreshEvent;

	protected FWorldMap mWorldMap;
	protected Dictionary<string, FMapTerritory> mTerritories = new Dictionary<string, FMapTerritory> ();

	public override void HandleAddedToStage ()
	{
		if (mWorldMap == null) {
			mWorldMap = new FWorldMap ();
			mWorldMap.LoadXml (this, FUtil.LoadXmlAsset ("Data/WorldMap"));
			AddChild (mWorldMap);
		}
		base.HandleAddedToStage ();
	}

	public void AddTerritory (FMapTerritory territory)
	{
		mTerritories [territory.LevelName] = territory;
	}

	/// <summary>
	/// The territory of the level with that name or key; null when the map has none.
	/// </summary>
	public FMapTerritory GetTerritory (FCampaignLevel level)
	{
		return level != null ? GetTerritory (level.AlternateKey) : null;
	}

	public FMapTerritory GetTerritory (string levelName)
	{
		FMapTerritory territory;
		if (levelName != null && mTerritories.TryGetValue (levelName, out territory)) {
			return territory;
		}
		FCampaignLevel level = FApp.CampaignManager.GetLevel (levelName);
		return level != null && mTerritories.TryGetValue (level.AlternateKey, out territory) ? territory : null;
	}

	/// <summary>
	/// Closes the open popups of the territories but the one given, and but the popup given.
	/// </summary>
	public void DisableInfoPopups (FMapTerritory exceptTerritory, FNode exceptPopup)
	{
		foreach (FMapTerritory territory in mTerritories.Values) {
			if (territory != exceptTerritory && territory.Popup != exceptPopup) {
				territory.DisablePopupOld ();
			}
		}
	}

	public FPageMetaMap (string name)
		: base (name)
	{
	}

	/// <summary>
	/// The level the map is centred on.
	/// </summary>
	public FCampaignLevel FocusedLevel { get; protected set; }

	/// <summary>
	/// Has the map's nodes show the player's levels afresh.
	/// </summary>
	public void SpecialRefresh ()
	{
		if (RefreshEvent != null) {
			RefreshEvent ();
		}
	}

	/// <summary>
	/// Moves the map's focus to the level, at once or over the time; then, when asked, the pages
	/// over the map, such as the loading page, leave.
	/// </summary>
	public void FocusOnLevel (FCampaignLevel level, bool teleport, bool autoRally, float time, bool popOnComplete, bool reportAnalytics)
	{
		FocusedLevel = level;
		StopAllActions ();
		AddAction (new FNodeActionSequence (new FNodeActionDelay (teleport ? 0f : time), new FNodeActionCallMethod (() => {
			SpecialRefresh ();
			if (popOnComplete) {
				PopPagesAbove ();
			}
		}, false)));
	}

	protected void PopPagesAbove ()
	{
		bool above = false;
		foreach (FUIPage page in FApp.HUD.Pages) {
			if (above) {
				FApp.HUD.PopPage (page);
			}
			above |= page == this;
		}
	}

	/// <summary>
	/// Tells the player that the level's battleground, ransomed, is being rebuilt.
	/// </summary>
	public void ShowBattlegroundRebuildDialog (string levelName, bool rebuilt)
	{
		string visibleName = FLoc.GetString ("Level." + levelName + ".VisibleName");
		FApp.HUD.OpenOkDialog (FLoc.GetString ("Battleground.Rebuild.Title"), FLoc.Format (rebuilt ? "Battleground.Rebuilt" : "Battleground.Rebuild", visibleName), this);
	}
}
