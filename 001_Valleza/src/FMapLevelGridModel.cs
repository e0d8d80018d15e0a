using System.Xml;
using UnityEngine;

/// <summary>
/// The model of a campaign level on a tile of the world map: its prefab stands there, in its
/// cleansed material once the player owns the level and in its corrupted one before, as the
/// model's MetaMapTerritoryMaterials give them; the level's territory sits on it. Refresh puts it
/// in the level's present state.
/// </summary>
public class FMapLevelGridModel : FNode
{
	protected FGameObjectNode mModel;

	public FCampaignLevel CampaignLevel { get; protected set; }

	/// <summary>
	/// The level's territory, the button on the model.
	/// </summary>
	public FMapTerritory Territory { get; protected set; }

	public FMapLevelGridModel () : base ("MapLevelGridModel")
	{
	}

	public GameObject Model {
		get { return mModel != null ? mModel.GameObj : null; }
	}

	protected override bool ParseXmlAttributes (FNode parent, XmlElement xmlNode)
	{
		if (!base.ParseXmlAttributes (parent, xmlNode)) {
			return false;
		}
		FWorldMap worldMap = parent as FWorldMap;
		CampaignLevel = FApp.CampaignManager.GetLevel (xmlNode.GetAttrib ("Level"));
		GameObject prefab = FUtil.LoadPrefab (xmlNode.GetAttrib ("Prefab", string.Empty));
		if (worldMap == null || CampaignLevel == null || prefab == null) {
			return false;
		}
		mModel = new FGameObjectNode (prefab, true, prefab);
		AddChild (mModel);
		Territory = new FMapTerritory (CampaignLevel);
		AddChild (Territory);
		FApp.HUD.PageMetaMap.AddTerritory (Territory);
		x = xmlNode.GetAttrib ("GX", 0f) * FWorld.cDefaultTileSize.x + FWorld.cDefaultTileSize.x / 2f + worldMap.GridOriginOffset.x;
		y = xmlNode.GetAttrib ("GY", 0f) * FWorld.cDefaultTileSize.y + FWorld.cDefaultTileSize.y / 2f + worldMap.GridOriginOffset.y;
		Refresh ();
		return true;
	}

	public override void Refresh ()
	{
		base.Refresh ();
		if (Model == null) {
			return;
		}
		MetaMapTerritoryMaterials materials = Model.GetComponentInChildren<MetaMapTerritoryMaterials> ();
		if (materials == null) {
			return;
		}
		Material material = CampaignLevel.Owned ? materials.cleansedMaterial : materials.corruptedMaterial;
		foreach (Renderer renderer in Model.GetComponentsInChildren<Renderer> (true)) {
			Material[] list = renderer.materials;
			for (int i = 0; i < list.Length; ++i) {
				list [i] = material;
			}
			renderer.materials = list;
		}
	}
}
