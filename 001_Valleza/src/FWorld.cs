using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Valleza.Server.Data;

/// <summary>
/// The running level (FApp.World, null between levels): its players, squads and units, terrain
/// and camera, game time and speed, pause, the selection and the taps that order it, the random
/// sequence and triggers that loot is rolled with, the cards unlocked during the level, and its
/// end: won when no enemy of the human player can still be attacked, lost when the human player
/// has nothing left. The engine's frames update it, and it updates every squad's and unit's AI.
/// </summary>
public class FWorld : MonoBehaviour
{
	public enum MapSubtype
	{
		None,
		FVP,
		Repel,
		Town,
		Story,
		BattlegroundEdit,
		Challenge
	}

	public enum OverStates
	{
		None,
		Win,
		Lost
	}

	public static readonly Vector2 cDefaultTileSize = new Vector2 (64f, 64f);

	/// <summary>
	/// How far from a unit, in pixels, a tap still hits it.
	/// </summary>
	public const float cTapRadius = 32f;
	public const float cCameraHeight = 40f;

	public FRandom Random = new FRandom ();
	public FTriggerManager Triggers = new FTriggerManager ();

	/// <summary>
	/// The cards unlocked while the level runs, which its human player may then play.
	/// </summary>
	public List<string> UnlockedCards = new List<string> ();

	public string Name { get; protected set; }

	/// <summary>
	/// The level's name as the player sees it.
	/// </summary>
	public string LevelName { get { return CampaignLevel.VisibleName (MapType); } }
	public FCampaignLevel CampaignLevel { get; protected set; }
	public MapSubtype MapType { get; protected set; }
	public FTerrain Terrain { get; protected set; }
	public Vector2 TileSize { get { return cDefaultTileSize; } }
	public List<FPlayer> Players = new List<FPlayer> ();
	public FPlayer ControlPlayer { get; protected set; }
	public List<FSquad> Squads = new List<FSquad> ();
	public List<FUnit> Units = new List<FUnit> ();
	public List<FSquad> SelectedSquads = new List<FSquad> ();
	/// <summary>
	/// What the human player achieved in a raid on another player's level.
	/// </summary>
	public FPvpObjectives PvpObjectives = new FPvpObjectives ();
	public Camera WorldCamera { get; protected set; }
	public FWorldTouchableInterface Touchable { get; protected set; }

	public float GameTime { get; protected set; }
	public float GameSpeed = 1f;
	public bool Paused { get; protected set; }
	public OverStates GameFinishState { get; protected set; }
	public bool Over { get { return GameFinishState != OverStates.None; } }
	public bool PausedOrOver { get { return Paused || Over; } }

	/// <summary>
	/// What the human player took from the level once it is over.
	/// </summary>
	public FMatchLootCollection Result { get; protected set; }

	protected int mNextSquadID;
	protected int mNextUnitID;
	protected int mNextCommandID;
	protected List<FGameObjectWrapper> mAttachments = new List<FGameObjectWrapper> ();
	protected List<FWorldFlyoffString> mFlyoffs = new List<FWorldFlyoffString> ();
	protected float mShakeTime;
	protected float mShakeFrequency;
	protected float mShakeMagnitude;
	protected Vector3 mCameraPos;

	/// <summary>
	/// Starts the level: ends the one running, loads the layout from the level's file, and makes
	/// the new world FApp.World.
	/// </summary>
	public static FWorld StartLevel (FCampaignLevel level, MapSubtype mapType)
	{
		if (FApp.World != null) {
			FApp.World.EndLevel ();
		}
		XmlElement root = FUtil.LoadXmlAsset (FCampaignLevel.cLevelFolder + level.GetFilename (mapType));
		if (root == null) {
			return null;
		}
		GameObject go = new GameObject ("World");
		FWorld world = go.AddComponent<FWorld> ();
		FApp.World = world;
		world.Load (level, mapType, root);
		if (FApp.HUD != null) {
			FApp.HUD.PushPage (FApp.HUD.PageGame);
		}
		Debug.Log ("FWorld: " + world.Name + " started: " + world.Players.Count + " players, " + world.Squads.Count + " squads, " + world.Units.Count + " units");
		return world;
	}

	protected void Load (FCampaignLevel level, MapSubtype mapType, XmlElement root)
	{
		CampaignLevel = level;
		MapType = mapType;
		Name = level.GetFilename (mapType);
		Terrain = FTerrain.CreateFromXml (root.SelectSingleNode ("Terrain") as XmlElement);

		GameObject cameraObject = new GameObject ("WorldCamera");
		cameraObject.transform.SetParent (transform, false);
		WorldCamera = cameraObject.AddComponent<Camera> ();
		cameraObject.transform.rotation = Quaternion.Euler (90f, 0f, 0f);
		float west, east, south, north;
		Terrain.GetTerrainExtents (out west, out east, out south, out north);
		// The whole map is in view.
		WorldCamera.orthographicSize = Mathf.Max (north - south, (east - west) * Screen.height / Screen.width) * 0.5f;
		SetCameraPos (new Vector3 ((west + east) * 0.5f, 0f, (south + north) * 0.5f));

		string[] civs = { level.P1Civ, level.P2Civ, level.P3Civ, level.P4Civ, level.P5Civ, level.P6Civ, level.P7Civ, level.P8Civ };
		foreach (XmlElement element in root.SelectNodes ("Player")) {
			FPlayer.Types type = FPlayer.Types.AI;
			FUtil.EnumTryParse (element.GetAttrib ("Type"), ref type);
			FPlayer player = type == FPlayer.Types.Human ? new FPlayerHuman () : type == FPlayer.Types.World ? (FPlayer)new FPlayerWorld () : new FPlayerAI ();
			player.ID = Players.Count;
			player.Initialize ();
			player.Team = element.GetAttrib ("Team", player.ID);
			player.Color = FUtil.ColorFromHex (element.GetAttrib ("Color", "FFFFFF"));
			string civ = element.GetAttrib ("Civ", player.ID < civs.Length ? civs [player.ID] : null);
			player.Civ = FUtil.Valid (civ) ? FApp.CivManager.GetCiv (civ) : null;
			Players.Add (player);
			if (type == FPlayer.Types.Human && ControlPlayer == null) {
				ControlPlayer = player;
			}
		}
		foreach (FPlayer player in Players) {
			player.ChooseCards (level, true, Random);
		}

		foreach (XmlElement element in root.SelectNodes ("Squad")) {
			FItemType type = FApp.ItemTypeManager.GetDefaultType (element.GetAttrib ("Type"));
			FPlayer player = GetPlayer (element.GetAttrib ("Player", 0));
			if (type == null || player == null) {
				continue;
			}
			Vector3 position = new Vector3 (element.GetAttrib ("X", 0f), 0f, element.GetAttrib ("Z", 0f));
			Vector3 facing = new Vector3 (element.GetAttrib ("FacingX", 0f), 0f, element.GetAttrib ("FacingZ", 1f));
			CreateSquad (type, player, position, facing);
		}

		Touchable = new FWorldTouchableInterface (WorldCamera);
		Futile.TouchManager.AddSingleTouchTarget (Touchable);

	}

	/// <summary>
	/// Ends the level and clears FApp.World.
	/// </summary>
	public void EndLevel ()
	{
		if (Touchable != null) {
			Futile.TouchManager.RemoveSingleTouchTarget (Touchable);
			Touchable = null;
		}
		foreach (FUnit unit in Units) {
			unit.Release ();
		}
		foreach (FWorldFlyoffString flyoff in mFlyoffs) {
			flyoff.MainNode.RemoveFromContainer ();
		}
		Units.Clear ();
		Squads.Clear ();
		SelectedSquads.Clear ();
		mFlyoffs.Clear ();
		if (FApp.World == this) {
			FApp.World = null;
		}
		Destroy (gameObject);
	}

	public FPlayer GetPlayer (int id)
	{
		return id >= 0 && id < Players.Count ? Players [id] : null;
	}

	public int GetNextCommandID ()
	{
		return mNextCommandID++;
	}

	#region Squads and units

	/// <summary>
	/// A squad of the type at the position: one unit for each of the type's items, or one unit of
	/// the type itself when it has none, placed in formation.
	/// </summary>
	public FSquad CreateSquad (FItemType type, FPlayer player, Vector3 position, Vector3 facing)
	{
		FSquad squad = new FSquad (mNextSquadID++, type, player, position, facing);
		Squads.Add (squad);
		if (type.Items.Count == 0) {
			CreateUnit (type, position, player, squad);
		} else {
			foreach (FItemType unitType in type.Items) {
				CreateUnit (unitType, position, player, squad);
			}
		}
		squad.ForceUnitsToSquadPositions (true);
		return squad;
	}

	public FUnit CreateUnit (FItemType type, Vector3 position, FPlayer player, FSquad squad)
	{
		if (type == null) {
			return null;
		}
		FUnit.Genders gender = Random.RangeIntExclusive (0, 2) == 0 ? FUnit.Genders.Male : FUnit.Genders.Female;
		FUnit unit = new FUnit (mNextUnitID++, type, player, squad, position, gender);
		Units.Add (unit);
		if (squad != null) {
			squad.AddUnit (unit);
		}
		return unit;
	}

	/// <summary>
	/// The unit is taken out of the world on the next update.
	/// </summary>
	public void QueueForDestroy (FUnit unit)
	{
		unit.FinishDeath ();
	}

	/// <summary>
	/// Replaces the squad with one of the new type at its place: the workers on it and, when
	/// asked, the selection move over, the new squad keeps the old one's share of hit points
	/// when keepDamage, and the Upgrade impact effect plays there when playEffect.
	/// </summary>
	public bool UpgradeSquad (FSquad squad, FItemType newType, FPlayer player, bool transferWorkers, bool keepSelection, bool keepDamage, bool playEffect, out string reason, out FSquad newSquad)
	{
		reason = null;
		newSquad = null;
		if (squad == null || newType == null || !squad.Alive) {
			reason = "Upgrade.Invalid";
			return false;
		}
		float health = 0f;
		float maxHealth = 0f;
		foreach (FSquadUnitEntry entry in squad.Units) {
			health += entry.Unit.HitPoints;
			maxHealth += entry.Unit.MaxHitPoints;
		}
		newSquad = CreateSquad (newType, player, squad.Position, squad.Facing);
		if (keepDamage && maxHealth > 0f) {
			foreach (FSquadUnitEntry entry in newSquad.Units) {
				entry.Unit.TakeDamage (entry.Unit.MaxHitPoints * (1f - health / maxHealth), null);
			}
		}
		if (transferWorkers) {
			foreach (FSquad worker in new List<FSquad> (squad.Workers)) {
				worker.AI.ReplaceTarget (squad, newSquad);
			}
		}
		if (keepSelection && SelectedSquads.Remove (squad)) {
			SelectedSquads.Add (newSquad);
		}
		SelectedSquads.Remove (squad);
		if (playEffect) {
			FImpactEffect effect = FImpactEffectManager.GetImpactEffect ("Upgrade");
			if (effect != null) {
				effect.SpawnAtPosition (newSquad.Position);
			}
		}
		foreach (FSquadUnitEntry entry in squad.Units) {
			entry.Unit.FinishDeath ();
		}
		return true;
	}

	public List<FSquad> GetPlayerSquads (FPlayer player)
	{
		return Squads.FindAll (s => s.Alive && s.Player == player);
	}

	/// <summary>
	/// Adds the living squads whose type is named so, or counts as that abstract type.
	/// </summary>
	public void GetMapSquads (string tag, List<FSquad> squads)
	{
		foreach (FSquad squad in Squads) {
			if (squad.Alive && squad.IsType (tag) && !squads.Contains (squad)) {
				squads.Add (squad);
			}
		}
	}

	/// <summary>
	/// The squads with a living unit within the radius of the point; with enemiesOnly, only those
	/// hostile to the player, and without includeNonAttackable only those that can be attacked.
	/// </summary>
	public void GetSquadsInArea (ref List<FSquad> squads, Vector3 position, float radius, bool enemiesOnly, int playerID, bool includeNonAttackable)
	{
		FPlayer player = GetPlayer (playerID);
		foreach (FSquad squad in Squads) {
			if (!squad.Alive || squads.Contains (squad)) {
				continue;
			}
			if (!includeNonAttackable && !squad.IsAttackableType ()) {
				continue;
			}
			if (enemiesOnly && player != null && !player.IsEnemy (squad.PlayerID) && !player.IsNeutral (squad.PlayerID)) {
				continue;
			}
			foreach (FSquadUnitEntry entry in squad.Units) {
				if (entry.Unit.Alive && !entry.Unit.Dying && GroundDistance (entry.Unit.Position, position) <= radius) {
					squads.Add (squad);
					break;
				}
			}
		}
	}

	public FSquad FindClosestSquad (Vector3 position, FPlayer player)
	{
		FSquad closest = null;
		foreach (FSquad squad in Squads) {
			if (squad.Alive && squad.Player == player && (closest == null || GroundDistance (squad.Position, position) < GroundDistance (closest.Position, position))) {
				closest = squad;
			}
		}
		return closest;
	}

	public FSquad FindClosestEnemySquad (FSquad from)
	{
		FSquad closest = null;
		foreach (FSquad squad in Squads) {
			if (squad.Alive && squad.IsAttackableType () && from.Player.IsEnemy (squad.PlayerID) &&
				(closest == null || from.DistanceToSquad (squad) < from.DistanceToSquad (closest))) {
				closest = squad;
			}
		}
		return closest;
	}

	public static float GroundDistance (Vector3 a, Vector3 b)
	{
		Vector3 delta = a - b;
		delta.y = 0f;
		return delta.magnitude;
	}

	/// <summary>
	/// True when a squad of the collector's player other than the collector collects from the site.
	/// </summary>
	public bool DoesCollectionSiteHaveWorkers (FSquad site, FSquad collector)
	{
		foreach (FSquad squad in Squads) {
			if (squad != collector && squad.Alive && squad.Player == collector.Player && IsCollecting (squad, site)) {
				return true;
			}
		}
		return false;
	}

	public bool IsSquadCollectedFrom (FSquad site)
	{
		return Squads.Exists (s => s.Alive && IsCollecting (s, site));
	}

	protected bool IsCollecting (FSquad squad, FSquad site)
	{
		FSquadAction collect = squad.AI.GetActionByType (FSquadAction.Types.Collect, 0, true);
		return collect != null && collect.TargetSquad == site;
	}

	/// <summary>
	/// Uses the tool on the target unit and the units of the squads, and with an area tool on
	/// every hostile unit within its radius of the point: its damage times the multiplier, then
	/// its stun, damage over time and root. Each squad hit is told who attacked it.
	/// </summary>
	public void ApplyTool (FItemType tool, FUnit targetUnit, List<FSquad> squads, FPlayer player, FUnit attacker, Vector3 position, float multiplier)
	{
		List<FUnit> hit = new List<FUnit> ();
		if (targetUnit != null) {
			hit.Add (targetUnit);
		}
		if (squads != null) {
			foreach (FSquad squad in squads) {
				foreach (FSquadUnitEntry entry in squad.Units) {
					if (!hit.Contains (entry.Unit)) {
						hit.Add (entry.Unit);
					}
				}
			}
		}
		if (tool.DoesAOEDamage && squads == null) {
			List<FSquad> inArea = new List<FSquad> ();
			GetSquadsInArea (ref inArea, position, tool.DamageAOERadius, true, player != null ? player.ID : -1, false);
			foreach (FSquad squad in inArea) {
				foreach (FSquadUnitEntry entry in squad.Units) {
					if (!hit.Contains (entry.Unit) && GroundDistance (entry.Unit.Position, position) <= tool.DamageAOERadius) {
						hit.Add (entry.Unit);
					}
				}
			}
		}

		List<FSquad> squadsHit = new List<FSquad> ();
		foreach (FUnit unit in hit) {
			if (!unit.Alive || unit.Dying) {
				continue;
			}
			unit.TakeDamage (tool.Damage * multiplier, attacker);
			if (unit.Alive && !unit.Dying) {
				if (tool.DoesStun) {
					unit.AI.DoStun (tool.StunDuration, false, 0f, Vector3.zero, -1, -1);
				}
				if (tool.DoesDOT) {
					unit.AI.DoDOT (tool);
				}
				if (tool.DoesRoot) {
					unit.AI.DoRoot (tool.RootDuration, -1);
				}
			}
			if (unit.Squad != null && !squadsHit.Contains (unit.Squad)) {
				squadsHit.Add (unit.Squad);
			}
		}
		if (attacker != null && attacker.Squad != null) {
			foreach (FSquad squad in squadsHit) {
				if (squad.Alive) {
					squad.AI.DamageTaken (attacker.Squad);
				}
			}
		}
	}

	#endregion

	#region Update

	void Update ()
	{
		if (PausedOrOver) {
			UpdateFlyoffs ();
			return;
		}
		float deltaTime = Time.deltaTime * GameSpeed;
		GameTime += deltaTime;

		foreach (FPlayer player in Players) {
			player.Update (deltaTime);
		}
		foreach (FSquad squad in Squads.ToArray ()) {
			if (squad.Alive) {
				squad.Update (deltaTime);
			}
		}
		foreach (FUnit unit in Units.ToArray ()) {
			unit.AI.Update (deltaTime);
		}
		RemoveDead ();
		UpdateCamera (deltaTime);
		UpdateFlyoffs ();
		CheckObjectives ();
	}

	protected void RemoveDead ()
	{
		List<FUnit> removed = new List<FUnit> ();
		foreach (FSquad squad in Squads) {
			squad.RemoveDeadUnits (removed);
		}
		foreach (FUnit unit in Units) {
			if (!unit.Alive && !removed.Contains (unit)) {
				removed.Add (unit);
			}
		}
		foreach (FUnit unit in removed) {
			Units.Remove (unit);
			unit.Release ();
		}
		foreach (FSquad squad in Squads.FindAll (s => !s.Alive)) {
			Squads.Remove (squad);
			SelectedSquads.Remove (squad);
		}
	}

	/// <summary>
	/// Won when no squad hostile to the human player can still be attacked; lost when the human
	/// player has no squad left that can be.
	/// </summary>
	protected void CheckObjectives ()
	{
		if (ControlPlayer == null) {
			return;
		}
		bool enemyLeft = Squads.Exists (s => s.Alive && s.IsAttackableType () && ControlPlayer.IsEnemy (s.PlayerID));
		bool humanLeft = Squads.Exists (s => s.Alive && s.IsAttackableType () && s.Player == ControlPlayer);
		if (!enemyLeft) {
			Finish (OverStates.Win);
		} else if (!humanLeft) {
			Finish (OverStates.Lost);
		}
	}

	protected void Finish (OverStates state)
	{
		GameFinishState = state;
		// The human player keeps what its squads gathered, and wins or loses the level's loot.
		Result = new FMatchLootCollection ();
		foreach (FCard card in ControlPlayer.Loot) {
			Result.AddCard (card, 1);
		}
		FGameResultResolver.DetermineResult (new FLootContext (ControlPlayer), CampaignLevel, MapType, state == OverStates.Win, true,
			0, 0, false, false, 0, 0, Random, Result);
		Debug.Log ("FWorld: " + Name + " " + (state == OverStates.Win ? "won" : "lost") + " at " + GameTime.ToString ("0.0") + "s");
		UpdateAnimationSpeeds ();
		// The game-over page shows the result over the game page.
		FApp.PlayerData.WonLastAttempt = state == OverStates.Win;
		if (FApp.HUD != null) {
			FApp.HUD.PageGameOver.SetEarnedRewards (Result, new List<FPvpRewardInfo> (), new List<FPvpLootInfo> ());
			FApp.HUD.PushPage (FApp.HUD.PageGameOver);
		}
	}

	/// <summary>
	/// The units' animations stop while the world is paused or over, and go on at the game's speed.
	/// </summary>
	protected void UpdateAnimationSpeeds ()
	{
		foreach (FUnit unit in Units) {
			unit.AI.UpdateAnimationSpeed (true);
		}
	}

	public void PauseGame ()
	{
		DoPause (true);
	}

	public void DoPause (bool pause)
	{
		if (Paused == pause) {
			return;
		}
		Paused = pause;
		foreach (FSquad squad in Squads) {
			if (pause) {
				squad.AI.DoPause ();
			} else {
				squad.AI.DoUnpause ();
			}
		}
		UpdateAnimationSpeeds ();
	}

	#endregion

	#region Selection and taps

	public bool IsControlPlayerSquadSelected ()
	{
		return SelectedSquads.Exists (s => s.Player == ControlPlayer);
	}

	/// <summary>
	/// A tap on one of the human player's squads selects it; a tap on another squad sends the
	/// selected squads to collect from it when they can, else to attack it.
	/// </summary>
	public void TapOnSquad (FSquad squad)
	{
		if (squad.Player == ControlPlayer) {
			SelectedSquads.Clear ();
			SelectedSquads.Add (squad);
			return;
		}
		if (!IsControlPlayerSquadSelected ()) {
			return;
		}
		int squadCommandID = GetNextCommandID ();
		foreach (FSquad selected in SelectedSquads) {
			if (selected.Player != ControlPlayer) {
				continue;
			}
			int resourceID;
			if (selected.CanCollect (squad.Type)) {
				selected.AI.DoCollect (squad, squadCommandID, GetNextCommandID (), out resourceID);
			} else if (squad.IsAttackableType () && !selected.Player.IsAlly (squad.PlayerID)) {
				selected.AI.DoWork (squad, squadCommandID, GetNextCommandID (), string.Empty);
			}
		}
	}

	public void ClearAllSelection (bool fromUI)
	{
		SelectedSquads.Clear ();
	}

	public void SelectSquad (FSquad squad, bool fromUI)
	{
		if (!SelectedSquads.Contains (squad)) {
			SelectedSquads.Add (squad);
		}
	}

	/// <summary>
	/// Records a press on a UI element of the level while the level runs.
	/// </summary>
	public void SendConditionalUITelemetry (string elementType, string elementName)
	{
		if (Over) {
			return;
		}
		ValviLix.Analytics.AnalyticsRecord record = new ValviLix.Analytics.AnalyticsRecord ("uiInteraction");
		record.Data ["elementType"] = elementType;
		record.Data ["elementName"] = elementName;
		record.Data ["level"] = Name;
		MonoSingleton<ValviLixInit>.inst.LogAnalyticsRecord (record);
	}

	/// <summary>
	/// The selected squads of the human player run to the point.
	/// </summary>
	public void TapOnGround (Vector3 point)
	{
		int squadCommandID = GetNextCommandID ();
		foreach (FSquad selected in SelectedSquads) {
			if (selected.Player == ControlPlayer) {
				selected.AI.DoMove (point, squadCommandID, GetNextCommandID (), FSquadAction.MoveTypes.Run);
			}
		}
	}

	#endregion

	#region Camera and screen

	public void SetCameraPos (Vector3 pos)
	{
		mCameraPos = new Vector3 (pos.x, cCameraHeight, pos.z);
		WorldCamera.transform.position = mCameraPos;
	}

	public void CenterCameraOnSquad (FSquad squad)
	{
		if (Touchable != null) {
			Touchable.CenterCameraOnSquad (squad);
		}
	}

	public void ShakeCamera (float duration, float frequency, float magnitude)
	{
		mShakeTime = duration;
		mShakeFrequency = frequency;
		mShakeMagnitude = magnitude;
	}

	protected void UpdateCamera (float deltaTime)
	{
		if (Touchable != null) {
			Touchable.Update (deltaTime);
		}
		if (mShakeTime <= 0f) {
			return;
		}
		mShakeTime -= deltaTime;
		float offset = mShakeTime > 0f ? Mathf.Sin (GameTime * mShakeFrequency * 2f * Mathf.PI) * mShakeMagnitude : 0f;
		WorldCamera.transform.position = mCameraPos + new Vector3 (offset, 0f, 0f);
	}

	/// <summary>
	/// The stage point (from the screen's centre, in points) where the world point is seen.
	/// </summary>
	public Vector3 GetScreenPosition (Vector3 worldPosition)
	{
		Vector3 pixel = WorldCamera.WorldToScreenPoint (worldPosition);
		return new Vector3 ((pixel.x - Futile.Screen.PixelWidth * 0.5f) / Futile.DisplayScale, (pixel.y - Futile.Screen.PixelHeight * 0.5f) / Futile.DisplayScale, 0f);
	}

	/// <summary>
	/// Where the camera's ray through the screen pixel meets the ground, on the map or off it.
	/// </summary>
	public bool ConvertScreenPosToTerrainPos (Vector3 screenPos, out Vector3 point)
	{
		Ray ray = WorldCamera.ScreenPointToRay (screenPos);
		point = Vector3.zero;
		if (Mathf.Abs (ray.direction.y) < FUtil.Epsilon) {
			return false;
		}
		float distance = -ray.origin.y / ray.direction.y;
		if (distance < 0f) {
			return false;
		}
		point = ray.origin + ray.direction * distance;
		return true;
	}

	/// <summary>
	/// As ConvertScreenPosToTerrainPos, for a point on the map only.
	/// </summary>
	public bool RaycastScreenPosToTerrain (Vector3 screenPos, out Vector3 point)
	{
		if (!ConvertScreenPosToTerrainPos (screenPos, out point)) {
			return false;
		}
		float west, east, south, north;
		Terrain.GetTerrainExtents (out west, out east, out south, out north);
		return point.x >= west && point.x <= east && point.z >= south && point.z <= north;
	}

	/// <summary>
	/// The unit seen nearest the screen pixel, within cTapRadius of it.
	/// </summary>
	public bool RaycastScreenPosToUnits (Vector3 screenPos, out GameObject hit)
	{
		hit = null;
		float best = cTapRadius;
		foreach (FUnit unit in Units) {
			if (!unit.Alive || unit.Squad == null || unit.GO == null) {
				continue;
			}
			Vector3 pixel = WorldCamera.WorldToScreenPoint (unit.Position);
			float distance = new Vector2 (pixel.x - screenPos.x, pixel.y - screenPos.y).magnitude;
			if (distance <= best) {
				best = distance;
				hit = unit.GO;
			}
		}
		return hit != null;
	}

	#endregion

	#region Attachments and flyoffs

	public void AddAttachment (FGameObjectWrapper attachment)
	{
		attachment.AttachedToWorld = true;
		attachment.GO.transform.SetParent (transform, true);
		mAttachments.Add (attachment);
	}

	public void RemoveAttachment (FGameObjectWrapper attachment, bool dispose)
	{
		mAttachments.Remove (attachment);
		if (dispose) {
			attachment.Dispose ();
		}
	}

	/// <summary>
	/// Text (with an icon when given) that rises from the world point and fades.
	/// </summary>
	public void AddFlyoffString (Vector3 worldPosition, string text, Color color, string icon)
	{
		FWorldFlyoffString flyoff = new FWorldFlyoffString ();
		flyoff.Create (worldPosition, "Default", 24f, 1f, text, color, Vector2.zero, new Vector2 (0f, 64f), icon, Color.white);
		flyoff.Update ();
		Futile.stage.AddChild (flyoff.MainNode);
		mFlyoffs.Add (flyoff);
	}

	protected void UpdateFlyoffs ()
	{
		for (int i = mFlyoffs.Count - 1; i >= 0; --i) {
			mFlyoffs [i].Update ();
			if (mFlyoffs [i].Complete) {
				mFlyoffs [i].MainNode.RemoveFromContainer ();
				mFlyoffs.RemoveAt (i);
			}
		}
	}

	#endregion

	public void AddUnlockedCard (string cardName)
	{
		UnlockedCards.Add (cardName);
	}
}
