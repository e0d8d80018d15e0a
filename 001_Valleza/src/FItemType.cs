using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// A kind of unit or building, read from the item types file: its names, pictures, the abstract
/// types it counts as, the item types it is made of and its customization.
/// </summary>
public class FItemType
{
	public int ID { get; set; }
	public string Name { get; set; }
	public string VisibleName { get; set; }
	public string Icon { get; set; }
	public string Portrait { get; set; }
	public bool Badged { get; set; }
	public bool Unlocked { get; protected set; }
	public FCustomization Customization { get; set; }
	public List<int> AbstractTypeIDs = new List<int> ();

	/// <summary>
	/// The item types this one is made of, in file order.
	/// </summary>
	public List<FItemType> Items = new List<FItemType> ();

	protected List<string> mItemNames = new List<string> ();

	/// <summary>
	/// The names of the abstract types it counts as.
	/// </summary>
	public List<string> AbstractTypeNames = new List<string> ();

	// What a unit or squad of the type is and does in a battle.
	public float HitPoints { get; set; }
	public bool Attackable { get { return HitPoints > 0f; } }
	public float WalkSpeed { get; set; }
	public float RunSpeed { get; set; }
	public bool Moveable { get; set; }
	public bool Flying { get; set; }
	public bool Melee { get; set; }
	public Vector2 PlacementSize { get; set; }
	public float LOS { get; set; }
	public bool HasLeash { get; set; }
	public float LeashDistance { get; set; }
	public bool HasIdleAction { get; set; }
	public bool HasBirthAction { get; set; }
	public float WanderDistance { get; set; }
	public float SearchTimeout { get; set; }
	public float SearchTimeoutVariance { get; set; }
	public FFormation.Types FormationType { get; set; }
	public string GOTree { get; set; }
	public float Berzerk { get; set; }
	public string LootTable { get; set; }
	public string ResourceType { get; set; }
	public string ResourceSiteType { get; set; }
	public bool AllowQueuedTrains { get; set; }
	/// <summary>
	/// How many units a squad of the type holds, trained ones included; no cap when zero.
	/// </summary>
	public int MaximumSquadSize { get; set; }
	protected string mButtonBackgroundPrefix;
	public float TrainTime { get; set; }
	public FResourceBucket Cost { get; set; }
	public List<string> Trains = new List<string> ();
	public List<FPowerEntry> Powers = new List<FPowerEntry> ();
	/// <summary>
	/// Null when the type produces nothing on its own.
	/// </summary>
	public List<FProductionEntry> Productions { get; set; }
	public List<FPersistentUnitActionEntry> PersistentUnitActions { get; set; }
	public bool Projectile { get; set; }
	public string ProjectileLaunchBone { get; set; }
	public Vector3 ProjectileLaunchOffset { get; set; }

	// What the type does as a tool of a power.
	public float Range { get; set; }
	public float MinimumRange { get; set; }
	public float Damage { get; set; }
	public float AttackDelay { get; set; }
	public float Cooldown { get; set; }
	public float Duration { get; set; }
	public string ProjectileType { get; set; }
	public bool SquadPowerTool { get; set; }
	public bool DoesStun { get { return StunDuration > 0f; } }
	public float StunDuration { get; set; }
	public bool DoesAOEDamage { get { return DamageAOERadius > 0f; } }
	public float DamageAOERadius { get; set; }
	public bool DoesDOT { get { return DOTDuration > 0f; } }
	public float DOTChance { get; set; }
	public float DOTDuration { get; set; }
	public float DOTDamage { get; set; }
	public bool DoesRoot { get { return RootDuration > 0f; } }
	public float RootDuration { get; set; }
	public float ShieldAmount { get; set; }

	public bool LoadXml (XmlElement root, FItemTypeManager manager)
	{
		Name = root.GetAttrib ("Name", string.Empty);
		if (!FUtil.Valid (Name)) {
			return false;
		}
		VisibleName = FLoc.GetString ("ItemType." + Name + ".VisibleName", false);
		Icon = root.GetAttrib ("Icon", string.Empty);
		Portrait = root.GetAttrib ("Portrait", string.Empty);
		Badged = root.GetAttrib ("Badged", false);
		Unlocked = root.GetAttrib ("StartsUnlocked", true);
		Customization = FCustomizationManager.GetCustomization (root.GetAttrib ("Customization"));
		foreach (string abstractName in root.GetAttrib ("Abstract", string.Empty).Split (',')) {
			if (FUtil.Valid (abstractName.Trim ())) {
				AbstractTypeIDs.Add (manager.GetAbstractTypeID (abstractName.Trim ()));
				AbstractTypeNames.Add (abstractName.Trim ());
			}
		}
		foreach (XmlElement item in root.SelectNodes ("Item")) {
			mItemNames.Add (item.GetAttrib ("Name", string.Empty));
		}
		LoadBattleXml (root);
		return true;
	}

	/// <summary>
	/// The battle values, each with its default when the element leaves it out.
	/// </summary>
	protected void LoadBattleXml (XmlElement root)
	{
		HitPoints = root.GetAttrib ("HitPoints", 0f);
		WalkSpeed = root.GetAttrib ("WalkSpeed", 2f);
		RunSpeed = root.GetAttrib ("RunSpeed", 4f);
		Moveable = root.GetAttrib ("Moveable", true);
		Flying = root.GetAttrib ("Flying", false);
		Melee = root.GetAttrib ("Melee", true);
		PlacementSize = new Vector2 (root.GetAttrib ("SizeX", 1f), root.GetAttrib ("SizeZ", 1f));
		LOS = root.GetAttrib ("LOS", 12f);
		HasLeash = root.GetAttrib ("HasLeash", false);
		LeashDistance = root.GetAttrib ("LeashDistance", 10f);
		HasIdleAction = root.GetAttrib ("HasIdleAction", true);
		HasBirthAction = root.GetAttrib ("HasBirthAction", false);
		WanderDistance = root.GetAttrib ("WanderDistance", 0f);
		SearchTimeout = root.GetAttrib ("SearchTimeout", 1f);
		SearchTimeoutVariance = root.GetAttrib ("SearchTimeoutVariance", 0.5f);
		FFormation.Types formation = FFormation.Types.Circle;
		FUtil.EnumTryParse (root.GetAttrib ("Formation"), ref formation);
		FormationType = formation;
		GOTree = root.GetAttrib ("GOTree", string.Empty);
		Berzerk = root.GetAttrib ("Berzerk", 0f);
		LootTable = root.GetAttrib ("LootTable", string.Empty);
		ResourceType = root.GetAttrib ("ResourceType", string.Empty);
		ResourceSiteType = root.GetAttrib ("ResourceSiteType", string.Empty);
		AllowQueuedTrains = root.GetAttrib ("AllowQueuedTrains", false);
		MaximumSquadSize = root.GetAttrib ("MaxUnits", 0);
		mButtonBackgroundPrefix = root.GetAttrib ("ButtonBackground", "PortraitBgWater");
		TrainTime = root.GetAttrib ("TrainTime", 5f);
		Projectile = root.GetAttrib ("Projectile", false);
		ProjectileLaunchBone = root.GetAttrib ("LaunchBone", string.Empty);
		ProjectileLaunchOffset = new Vector3 (0f, root.GetAttrib ("LaunchHeight", 1f), 0f);
		Range = root.GetAttrib ("Range", 1.5f);
		MinimumRange = root.GetAttrib ("MinimumRange", 0f);
		Damage = root.GetAttrib ("Damage", 0f);
		AttackDelay = root.GetAttrib ("AttackDelay", 1f);
		Cooldown = root.GetAttrib ("Cooldown", 0f);
		Duration = root.GetAttrib ("Duration", 0f);
		ProjectileType = root.GetAttrib ("ProjectileType", string.Empty);
		SquadPowerTool = root.GetAttrib ("SquadPowerTool", false);
		StunDuration = root.GetAttrib ("StunDuration", 0f);
		DamageAOERadius = root.GetAttrib ("DamageAOERadius", 0f);
		DOTChance = root.GetAttrib ("DOTChance", 1f);
		DOTDuration = root.GetAttrib ("DOTDuration", 0f);
		DOTDamage = root.GetAttrib ("DOTDamage", 0f);
		RootDuration = root.GetAttrib ("RootDuration", 0f);
		ShieldAmount = root.GetAttrib ("ShieldAmount", 0f);
		Cost = new FResourceBucket ();
		XmlElement cost = root.SelectSingleNode ("Cost") as XmlElement;
		if (cost != null) {
			FResourceBucket.ParseXML (cost, Cost);
		}
		foreach (XmlElement train in root.SelectNodes ("Train")) {
			Trains.Add (train.GetAttrib ("Name", string.Empty));
		}
		foreach (XmlElement element in root.SelectNodes ("Power")) {
			FPowerEntry power = new FPowerEntry ();
			if (power.LoadXml (element)) {
				Powers.Add (power);
			}
		}
		foreach (XmlElement element in root.SelectNodes ("Production")) {
			FProductionEntry production = new FProductionEntry ();
			if (production.LoadXml (element)) {
				if (Productions == null) {
					Productions = new List<FProductionEntry> ();
				}
				Productions.Add (production);
			}
		}
		foreach (XmlElement element in root.SelectNodes ("PersistentAction")) {
			FPersistentUnitActionEntry entry = new FPersistentUnitActionEntry ();
			if (entry.LoadXml (element)) {
				if (PersistentUnitActions == null) {
					PersistentUnitActions = new List<FPersistentUnitActionEntry> ();
				}
				PersistentUnitActions.Add (entry);
			}
		}
	}

	/// <summary>
	/// Joins the item names to their types once every type is read; unknown names are dropped.
	/// </summary>
	public void FinishLoad (FItemTypeManager manager)
	{
		foreach (string itemName in mItemNames) {
			FItemType item = manager.GetDefaultType (itemName);
			if (item != null) {
				Items.Add (item);
			}
		}
	}

	public bool IsType (int abstractTypeID)
	{
		return AbstractTypeIDs.Contains (abstractTypeID);
	}

	public bool IsType (string abstractTypeName)
	{
		return AbstractTypeNames.Contains (abstractTypeName);
	}

	public bool HasTrains ()
	{
		return Trains.Count > 0;
	}

	/// <summary>
	/// The first power with the action that may be used on the target type.
	/// </summary>
	public FPowerEntry HasPower (FPowerEntry.Actions action, FItemType target)
	{
		return Powers.Find (p => p.Action == action && p.CanTarget (target));
	}

	/// <summary>
	/// The first power of that name that may be used on the target type.
	/// </summary>
	public FPowerEntry GetPower (string powerName, FItemType target)
	{
		return Powers.Find (p => p.Name == powerName && p.CanTarget (target));
	}

	public bool HasHealPower ()
	{
		return HasPower (FPowerEntry.Actions.Heal, null) != null;
	}

	/// <summary>
	/// The start of the names of the backgrounds of the type's portrait buttons.
	/// </summary>
	public string GetButtonBackgroundPrefix ()
	{
		return mButtonBackgroundPrefix;
	}

	/// <summary>
	/// A sprite of the item type's icon at the size, added to the parent when there is one.
	/// </summary>
	public FNode CreateVisual (FNode parent, Vector2 size)
	{
		FSprite sprite = new FSprite (Icon);
		sprite.SetSize (size.x, size.y);
		if (parent != null) {
			parent.AddChild (sprite);
		}
		return sprite;
	}

	public void Unlock ()
	{
		Unlocked = true;
	}
}
