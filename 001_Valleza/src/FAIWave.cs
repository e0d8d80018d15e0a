/*
 * Holds one named AI wave configuration, loaded from XML, that drives the owning FPlayerAI's
 * periodic train, build, research, gather and resign decisions while it is active. ParseXml reads
 * attributes and child elements: loot tables, prototype armies, triggers and gather priorities. It
 * then appends fallback resource priorities based on the player's civ. Update must be called each
 * tick with elapsed time; it updates the triggers and five independent timers, and each timer
 * calls back into FPlayerAI when its frequency is positive and has been reached. Before each
 * gather update it recomputes a per-resource villager allocation from the min/max bucket and the
 * resource priority order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FAIWave
{
  /// <summary>
  /// Defaults copied into the cart fields below; the matching XML attributes override them per
  /// wave.
  /// </summary>
  public static int cDefaultCartMaximumDanger = 0;
  public static float cDefaultCartPreferenceWeight = 1000;
  public static float cDefaultCartDistanceWeight = 1000;
  public static float cDefaultCartDangerDistance = 20; // this seems high, but includes the radius.
  /// <summary>
  /// Owning AI; ParseXml and GetProtoArmy(FSquad) return early when it is null, and Update calls
  /// into it directly.
  /// </summary>
  protected FPlayerAI mPlayerAI = null;
  protected string mName = string.Empty; // this wave's name - internal identifier
  protected List<FAIArmy> mProtoArmies = new List<FAIArmy>(); // list of 'prototype' armies to build - this info can be cloned into new FArmyAIs and put on the battleplan

  // each wave can change military actions on-the-fly
  protected bool mActive = false; // this wave currently active?
  protected bool mAllowAttack = true; // allow the battle plans to do something different
  protected bool mAllowTrain = true; // allow the build plans to make slightly different units
  protected bool mAllowBuild = true; // allow the wave to make more stuff

  // each wave can actively manage triggers which can cause all sorts of things, such as swapping to a different wave
  protected FTriggerManager mTriggers = null;

  // each wave can control its own build behavior
  protected float mTrainTimer = 0;
  /// <summary>
  /// Update only fires a timer whose frequency is above zero, so the -1 default (or any zero or
  /// negative value from XML) switches training off for this wave.
  /// </summary>
  protected float mTrainFrequency = -1; // how often should the ai do new unit training?
  protected FLootTable mTrainLootTable = null;

  // each wave can control its own build behavior
  protected float mBuildTimer = 0;
  protected float mBuildFrequency = -1; // how often should the ai do new building?
  protected FLootTable mBuildLootTable = null;

  // each wave can control its own research behavior
  protected float mResearchTimer = 0;
  /// <summary>
  /// Same rule as the other frequencies: research only runs when this is positive.
  /// </summary>
  protected float mResearchFrequency = -1; // how often should ai do new research?
  protected FLootTable mResearchLootTable = null;

  // each wave can control its cart gather allocation and discovery behavior
  protected float mCartTimer = 0;
  protected float mCartFrequency = -1; // how often should we override ai discovery & gather distribution?
  /// <summary>
  /// Read from XML and exposed through CartMaxDistance; nothing in this class reads it otherwise.
  /// </summary>
  protected float mCartMaxDistance = -1; // furthest gather site we can discover
  protected float mCartPreferenceWeight = cDefaultCartPreferenceWeight; // arbitrary, just for scoring discovered gatherers
  protected float mCartDistanceWeight = cDefaultCartDistanceWeight; // arbitrary, just for scoring discovered gatherers
  /// <summary>
  /// Loaded from the XML attribute "MaximumDanger"; the preference and distance weights likewise
  /// come from "PreferenceWeight" and "DistanceWeight", without the "Cart" prefix that
  /// "CartDangerDistance" uses.
  /// </summary>
  protected int mCartMaximumDanger = cDefaultCartMaximumDanger;
  protected float mCartDangerDistance = cDefaultCartDangerDistance;

  // each wave can have different gather priorities
  protected List<FGatherPriority> mGatherPriorities = new List<FGatherPriority>();
  /// <summary>
  /// Ordered resource ids that CalculateGatherAllocation walks. The explicit Pri0..Pri4 attributes
  /// come first, then the civ fallbacks from ParseXml. Ids are never repeated.
  /// </summary>
  protected List<int> mResourcePriority = new List<int>();
  /// <summary>
  /// The amount for each resource is read as its minimum gatherer count and the maximum as its cap;
  /// a GatherPriorities element replaces the whole bucket.
  /// </summary>
  protected FResourceBucket mGatherMinMax = new FResourceBucket();
  /// <summary>
  /// Output of CalculateGatherAllocation: villagers assigned per resource id, cleared and rebuilt
  /// on every cart tick.
  /// </summary>
  protected FResourceBucket mGatherAllocation = new FResourceBucket();

  // each wave controls its resign settings
  protected float mResignTimer = 0;
  protected float mResignFrequency = -1;
  /// <summary>
  /// Once set, Update stops calling UpdateResign, so a resign is offered at most once per wave.
  /// </summary>
  protected bool mResignTendered = false;
  /// <summary>
  /// Resign when the enemy win/loss value exceeds the ally value by more than this.
  /// </summary>
  protected float mResignDifference = 1000;
  /// <summary>
  /// Compared against the ally win/loss value from GetAllyWinLossValue.
  /// </summary>
  protected float mResignMinimum = 400; // must have fewer kills than this

  public FAIWave(FPlayerAI p)
  {
    mPlayerAI = p;
  }

  // ---------- publicly exposed properties
  public FPlayerAI PlayerAI { get { return mPlayerAI; } }
  public string Name { get { return mName; } }
  public bool Active { get { return mActive; } }
  public FTriggerManager Triggers { get { return mTriggers; } }
  public bool AllowAttack { get { return mAllowAttack; } set { mAllowAttack = value; } }
  public bool AllowTrain { get { return mAllowTrain; } set { mAllowTrain = value; } }
  public bool AllowBuild { get { return mAllowBuild; } set { mAllowBuild = value; } }
  public float TrainTimer { get { return mTrainTimer; } }
  public float TrainFrequency { get { return mTrainFrequency; } }
  public FLootTable TrainLootTable { get { return mTrainLootTable; } }
  public float BuildTimer { get { return mBuildTimer; } }
  public float BuildFrequency { get { return mBuildFrequency; } }
  public FLootTable BuildLootTable { get { return mBuildLootTable; } }
  public float ResearchTimer { get { return mResearchTimer; } }
  public float ResearchFrequency { get { return mResearchFrequency; } }
  public FLootTable ResearchLootTable { get { return mResearchLootTable; } }
  public float CartTimer { get { return mCartTimer; } }
  public float CartFrequency { get { return mCartFrequency; } }
  public float CartMaxDistance { get { return mCartMaxDistance; } }
  public float CartPreferenceWeight { get { return mCartPreferenceWeight; } }
  public float CartDistanceWeight { get { return mCartDistanceWeight; } }
  public int CartMaximumDanger { get { return mCartMaximumDanger; } }
  public float CartDangerDistance { get { return mCartDangerDistance; } }
  public List<FGatherPriority> GatherPriorities { get { return mGatherPriorities; } }
  public FResourceBucket GatherMinMax { get { return mGatherMinMax; } }
  public FResourceBucket GatherAllocation { get { return mGatherAllocation; } }
  public float ResignTimer { get { return mResignTimer; } }
  public float ResignFrequency { get { return mResignFrequency; } }
  public bool ResignTendered { get { return mResignTendered; } }
  public float ResignDifference { get { return mResignDifference; } }
  public float ResignMinimum { get { return mResignMinimum; } }

  /// <summary>
  /// Returns without change when the element or the owning AI is null. A repeated loot table,
  /// Triggers or GatherPriorities element replaces the earlier one. Repeated default gather
  /// priority elements add entries again.
  /// </summary>
  public void ParseXml(XmlElement root)
  {
    if (root == null)
      return;
    if (mPlayerAI == null)
      return;

    // Read before the child elements, because loot table names and the trigger manager name are
    // built from the player AI name followed by this name.
    mName = FXmlElementExtensions.GetAttrib(root, "Name", string.Empty);
    if (!FUtil.Valid(mName))
      FUtil.LogError("Unit AI wave has invalid or blank name!");

    // Defaults to false rather than the current field, so a wave starts inactive unless the XML
    // says otherwise; the other attributes fall back to the current field values.
    mActive = FXmlElementExtensions.GetAttrib(root, "Active", false);
    mAllowAttack = FXmlElementExtensions.GetAttrib(root, "AllowAttack", mAllowAttack);
    mAllowTrain = FXmlElementExtensions.GetAttrib(root, "AllowTrain", mAllowTrain);
    mAllowBuild = FXmlElementExtensions.GetAttrib(root, "AllowBuild", mAllowBuild);

    mTrainFrequency = FXmlElementExtensions.GetAttrib(root, "TrainFrequency", mTrainFrequency);
    mBuildFrequency = FXmlElementExtensions.GetAttrib(root, "BuildFrequency", mBuildFrequency);
    mResearchFrequency = FXmlElementExtensions.GetAttrib(root, "ResearchFrequency", mResearchFrequency);
    mCartFrequency = FXmlElementExtensions.GetAttrib(root, "CartFrequency", mCartFrequency);
    mCartMaxDistance = FXmlElementExtensions.GetAttrib(root, "CartMaxDistance", mCartMaxDistance);
    mCartPreferenceWeight = FXmlElementExtensions.GetAttrib(root, "PreferenceWeight", mCartPreferenceWeight);
    mCartDistanceWeight = FXmlElementExtensions.GetAttrib(root, "DistanceWeight", mCartDistanceWeight);
    mCartMaximumDanger = FXmlElementExtensions.GetAttrib(root, "MaximumDanger", mCartMaximumDanger);
    mCartDangerDistance = FXmlElementExtensions.GetAttrib(root, "CartDangerDistance", mCartDangerDistance);
    mResignFrequency = FXmlElementExtensions.GetAttrib(root, "ResignFrequency", mResignFrequency);
    mResignDifference = FXmlElementExtensions.GetAttrib(root, "ResignDifference", mResignDifference);
    mResignMinimum = FXmlElementExtensions.GetAttrib(root, "ResignMinimum", mResignMinimum);

    // Only element children are handled; text and comment nodes are skipped.
    foreach (XmlNode node in root.ChildNodes)
    {
      if (node.NodeType != XmlNodeType.Element)
        continue;
      XmlElement e = node as XmlElement;

      if (e.Name == "TrainLootTable")
      {
        // The table is kept only if LoadXml reports success. A failed load sets the field to null,
        // which also drops any table loaded from an earlier element of the same name.
        mTrainLootTable = new FLootTable();
        bool isValid = mTrainLootTable.LoadXml(e);
        if (isValid)
          mTrainLootTable.Name = mPlayerAI.Name + mName + "TrainLootTable";
        else
          mTrainLootTable = null;
      }
      else if (e.Name == "BuildLootTable")
      {
        mBuildLootTable = new FLootTable();
        bool isValid = mBuildLootTable.LoadXml(e);
        if (isValid)
          mBuildLootTable.Name = mPlayerAI.Name + mName + "BuildLootTable";
        else
          mBuildLootTable = null;
      }
      else if (e.Name == "ResearchLootTable")
      {
        mResearchLootTable = new FLootTable();
        bool isValid = mResearchLootTable.LoadXml(e);
        if (isValid)
          mResearchLootTable.Name = mPlayerAI.Name + mName + "ResearchLootTable";
        else
          mResearchLootTable = null;
      }
      else if (e.Name == "ProtoArmy")
      {
        // Each prototype army is bound to this wave. Armies that fail to parse are dropped. Names
        // are not checked for duplicates, so GetProtoArmy(string) returns the first match.
        FAIArmy newArmy = new FAIArmy(mPlayerAI, this);
        if (newArmy.ParseXml(e))
          mProtoArmies.Add(newArmy);
      }
      else if (e.Name == "Triggers")
      {
        // Name returns mName, so the trigger manager is named after the player AI followed by this
        // wave.
        mTriggers = FTriggerManager.CreateFromXml(mPlayerAI.Name + Name, e, string.Empty);
      }
      else if (e.Name == "DefaultGatherPriorities")
      {
        // Appends entries rather than replacing them, so listing both default elements yields both
        // sets in mGatherPriorities.
        SetDefaultGatherPriorities(true);
      }
      else if (e.Name == "DefaultGatherPrioritiesNoCaches")
      {
        SetDefaultGatherPriorities(false);
      }
      else if (e.Name == "GatherPriorities")
      {
        // At most five explicit priorities, Pri0 to Pri4, are read in index order; blank names are
        // skipped and repeats ignored, so Pri0="Wood", Pri1="Wood", Pri2="Food" gives [wood,
        // food].
        mGatherMinMax = FResourceBucket.ParseXML(e);
        for (int i = 0; i < 5; ++i)
        {
          string name = FXmlElementExtensions.GetAttrib(e, "Pri" + i, string.Empty);
          if (FUtil.Valid(name) == true)
          {
            var id = FApp.ResourceManager.GetID(name);
            if (mResourcePriority.Contains(id) == false)
            {
              mResourcePriority.Add(id);
            }
          }
        }
      }
    }

    // backup list of resource priorities if none found in the Wave xml
    if (mPlayerAI.Civ == null || mPlayerAI.Civ.Name == "Realm")
    {
      // Fallbacks are appended only when absent, so explicit priorities keep their front
      // positions: a Realm (or civ-less) wave with Pri0="Stone" ends with [stone, food, wood].
      var food = FApp.ResourceManager.ResourceIDs.Food;
      if (mResourcePriority.Contains(food) == false)
      {
        mResourcePriority.Add(food);
      }
      var wood = FApp.ResourceManager.ResourceIDs.Wood;
      if (mResourcePriority.Contains(wood) == false)
      {
        mResourcePriority.Add(wood);
      }
      var stone = FApp.ResourceManager.ResourceIDs.Stone;
      if (mResourcePriority.Contains(stone) == false)
      {
        mResourcePriority.Add(stone);
      }
    }
    else
    {
      // Any other civ falls back to power, souls, food, then wood, in that order behind any
      // explicit priorities.
      var power = FApp.ResourceManager.ResourceIDs.Power;
      if (mResourcePriority.Contains(power) == false)
      {
        mResourcePriority.Add(power);
      }
      var souls = FApp.ResourceManager.ResourceIDs.Souls;
      if (mResourcePriority.Contains(souls) == false)
      {
        mResourcePriority.Add(souls);
      }
      var food = FApp.ResourceManager.ResourceIDs.Food;
      if (mResourcePriority.Contains(food) == false)
      {
        mResourcePriority.Add(food);
      }
      var wood = FApp.ResourceManager.ResourceIDs.Wood;
      if (mResourcePriority.Contains(wood) == false)
      {
        mResourcePriority.Add(wood);
      }
    }
  }

  /// <summary>
  /// Appends type-based gather priorities for the player's civ, with caches highest, then farms,
  /// then collection sites; a null civ is handled like "Realm".
  /// </summary>
  protected void SetDefaultGatherPriorities(bool includeCaches)
  {
    if (mPlayerAI == null)
      return;

    if (mPlayerAI.Civ == null || mPlayerAI.Civ.Name == "Realm")
    {
      if (includeCaches == true)
      {
        // When caches are included they outrank every farm and collection site entry.
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadLuckyCache"), 103));
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadFoodCache"), 102));
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadWoodCache"), 101));
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadStoneCache"), 100));
      }
      mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadFarmFood"), 52));
      mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadFarmWood"), 51));
      mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadFarmStone"), 50));
      mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadFoodCollectionSite"), 12));
      mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadWoodCollectionSite"), 11));
      mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadStoneCollectionSite"), 10));
      if (includeCaches == false)
      {
        // Caches are still listed, at priority 0, so GetGatherPriority returns 0 for them instead
        // of its no-match default of 1.
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadLuckyCache"), 0));
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadFoodCache"), 0));
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadWoodCache"), 0));
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadStoneCache"), 0));
      }
    }
    else
    {
      if (includeCaches == true)
      {
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadLuckyCache"), 102));
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadPowerCache"), 101));
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadSoulsCache"), 100));
      }
      mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadFarmPower"), 50));
      // Power and souls farms share priority 50, so neither is preferred over the other by this
      // table.
      mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadFarmSouls"), 50));
      mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadFoodCollectionSite"), 11));
      mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadWoodCollectionSite"), 10));
      if (includeCaches == false)
      {
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadLuckyCache"), 0));
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadPowerCache"), 0));
        mGatherPriorities.Add(new FGatherPriority(FApp.ItemTypeManager.GetAbstractTypeID("SquadSoulsCache"), 0));
      }
    }
  }

  /// <summary>
  /// Linear search by exact name; returns the first match or null.
  /// </summary>
  public FAIArmy GetProtoArmy(string name)
  {
    for (int i = 0; i < mProtoArmies.Count; ++i)
    {
      if (mProtoArmies[i].Name == name)
        return mProtoArmies[i];
    }

    return null;
  }

  /// <summary>
  /// Returns the first prototype army in list order that has a hero type, is active, matches the
  /// squad's type and still has room under its instance limit; null if none qualifies.
  /// </summary>
  public FAIArmy GetProtoArmy(FSquad squad)
  {
    if (squad == null)
      return null;
    if (mPlayerAI == null)
      return null;

    for (int i = 0; i < mProtoArmies.Count; ++i)
    {
      if (FUtil.Valid(mProtoArmies[i].HeroType) == false) // there may be a wave that doesn't *need* the herotype, if there's nothing but the one army?
        continue;
      if (mProtoArmies[i].Active == false)
        continue;
      if (squad.IsType(mProtoArmies[i].HeroType) == false)
        continue;
      // A limit of -1 or lower means unlimited; with a limit of 2 and two live instances the army
      // is skipped, and a limit of 0 always skips it.
      if (mProtoArmies[i].InstanceLimit > -1)
      {
        int curInstanceCount = mPlayerAI.GetInstanceCount(mProtoArmies[i]);
        if (curInstanceCount >= mProtoArmies[i].InstanceLimit)
          continue;
      }

      return mProtoArmies[i];
    }

    return null;
  }

  /// <summary>
  /// Only flips the flag; timers are not reset, and because Update returns early while inactive
  /// they resume from their stored values after reactivation.
  /// </summary>
  public void Activate(bool activate)
  {
    mActive = activate;
  }

  /// <summary>
  /// deltaTime is added to every timer even when its frequency disables it; a timer fires at most
  /// once per call.
  /// </summary>
  public void Update(float deltaTime)
  {
    if (mActive == false)
      return;

    // Triggers are updated first on each active tick, before any timer-driven action runs.
    if (mTriggers != null)
    {
      mTriggers.Update(deltaTime, mPlayerAI);
    }

    // The timer resets to 0 rather than subtracting the frequency, so overshoot is dropped: with
    // frequency 5 and steps of 3, it fires at 6 and restarts from 0.
    mTrainTimer += deltaTime;
    if ((mTrainFrequency > 0) && (mTrainTimer >= mTrainFrequency))
    {
      mTrainTimer = 0;
      mPlayerAI.UpdateTrain();
    }

    mBuildTimer += deltaTime;
    if ((mBuildFrequency > 0) && (mBuildTimer >= mBuildFrequency))
    {
      mBuildTimer = 0;
      mPlayerAI.UpdateBuild();
    }

    mResearchTimer += deltaTime;
    if ((mResearchFrequency > 0) && (mResearchTimer >= mResearchFrequency))
    {
      mResearchTimer = 0;
      mPlayerAI.UpdateResearch();
    }

    mCartTimer += deltaTime;
    if ((mCartFrequency > 0) && (mCartTimer >= mCartFrequency))
    {
      mCartTimer = 0;
      // The allocation is rebuilt immediately before UpdateGather, so GatherAllocation matches the
      // current villager count when that call runs.
      CalculateGatherAllocation();
      mPlayerAI.UpdateGather();
    }

    mResignTimer += deltaTime;
    // The tendered check stops the resign timer from firing again after an offer; the timer also
    // stops accumulating toward a reset.
    if ((mResignFrequency > 0) && (mResignTimer >= mResignFrequency)
      && mResignTendered == false)
    {
      mResignTimer = 0;
      UpdateResign();
    }

  }

  /// <summary>
  /// Offers to resign on one of two conditions: a heavy win/loss deficit while the ally value is
  /// low, or no buildings and no military squads left.
  /// </summary>
  protected void UpdateResign()
  {
    if (mResignTendered == true)
      return;

    int allyWins = mPlayerAI.GetAllyWinLossValue();
    int enemyWins = mPlayerAI.GetEnemyWinLossValue();
    // For example, enemy 1500 and ally 300 give a difference of 1200; that is above the default
    // 1000, and 300 is below the default 400, so a resign is offered.
    int difference = enemyWins - allyWins;

    if (difference > mResignDifference && allyWins < mResignMinimum)
    {
      mResignTendered = true;
      mPlayerAI.OfferResign();
      return;
    }

    // Military squads are only counted when no buildings remain; any building prevents this second
    // resign path.
    int buildingCount = mPlayerAI.GetSquadCount("Building");
    int militaryCount = 0;
    // check for lordly existence when in Castle mode
    if (buildingCount <= 0)
    {
      militaryCount = mPlayerAI.GetSquadCount("MilitarySquad");
      if (militaryCount <= 0)
      {
        // no castle, no military!! Mwahaha
        mResignTendered = true;
        mPlayerAI.OfferResign();
        return;
      }
    }

  }

  /// <summary>
  /// Splits the player's active villagers across mResourcePriority in two phases. The first fills
  /// minimums in priority order. The second hands out the rest one at a time, round-robin, while
  /// respecting maximums. Example: 10 villagers and [food 3..5, wood 2..4] give food 3 and wood 2
  /// after the minimums. Round-robin then brings them to food 5 and wood 4. Both are now at their
  /// maximum, so the last villager overflows to food, ending with food 6 and wood 4.
  /// </summary>
  public void CalculateGatherAllocation()
  {
    // Cleared first so no stale counts survive; with zero villagers the method returns here,
    // leaving every resource at 0.
    mGatherAllocation.ClearAmounts();

    // how many villagers does the player control?
    int availableVillagers = mPlayerAI.GetAbstractItemActiveCount("VillagerSquad");
    if (availableVillagers <= 0)
      return;

    // allocate up to minimums
    int maxToAllocate;
    int i;
    for (i = 0; i < mResourcePriority.Count; ++i)
    {
      // Each minimum is capped by the villagers still free, so when villagers run short the later
      // priorities receive fewer or none.
      maxToAllocate = Mathf.FloorToInt(mGatherMinMax.GetAmount(mResourcePriority[i]));
      if (maxToAllocate > availableVillagers)
        maxToAllocate = availableVillagers;
      availableVillagers -= maxToAllocate;

      mGatherAllocation.SetAmount(mResourcePriority[i], maxToAllocate);

      if (availableVillagers <= 0)
        break;
    }

    // allocate everything else, goes to the lowest beneath the threshold of max
    int current = 0;
    // Records the index that last received a villager in phase two; -1 means none has yet.
    int lastAllocatedTo = -1;
    bool checkMaxes = true;
    while (availableVillagers > 0)
    {
      int curAmount = Mathf.FloorToInt(mGatherAllocation.GetAmount(mResourcePriority[current]));
      int maxAmount = Mathf.FloorToInt(mGatherMinMax.GetMaximum(mResourcePriority[current]));
      // A resource at its maximum is skipped while checkMaxes holds.
      if (checkMaxes && curAmount >= maxAmount)
      {
        // Arriving back at the last resource that received a villager, now at its maximum, means a
        // full lap found no room. Maximums are then ignored and the rest is spread round-robin.
        if (lastAllocatedTo == current)
        {
          checkMaxes = false;
          current++;
          if (current >= mResourcePriority.Count)
            current = 0;
        }
        else
        {
          current++;
          if (current >= mResourcePriority.Count)
          {
            // If the first lap reaches the end of the list with every resource already at its
            // maximum, the loop stops and the remaining villagers are left unallocated.
            if (lastAllocatedTo < 0)
              break;
            else
              current = 0; // second pass!
          }
        }
      }
      else
      {
        // One villager per step, then move on, so the extras alternate across resources instead of
        // filling one at a time.
        availableVillagers--;
        mGatherAllocation.AdjustAmount(mResourcePriority[current], 1);
        lastAllocatedTo = current;

        current++;
        if (current >= mResourcePriority.Count)
          current = 0;
        if (availableVillagers <= 0)
          break;
      }
    }
  }

  /// <summary>
  /// Returns the highest priority among all entries whose type the squad matches, 1 when none
  /// match, and 0 for a null squad.
  /// </summary>
  public float GetGatherPriority(FSquad s)
  {
    if (s == null)
      return 0;

    // Starting below every configured value means a match at priority 0 returns 0, which keeps it
    // separate from the no-match result.
    float ret = -1;
    bool foundMatch = false;
    for (int i = 0; i < mGatherPriorities.Count; ++i)
    {
      if (s.IsType(mGatherPriorities[i].TypeID) == false)
        continue;

      foundMatch = true;
      if (mGatherPriorities[i].Priority > ret)
      {
        ret = mGatherPriorities[i].Priority;
      }
    }

    if (foundMatch)
      return ret;

    return 1;
  }

  public int GetMinimumNumberGatherers(int resourceID)
  {
    // Floors the bucket amount, so a minimum stored as 2.7 yields 2; GetMaximumNumberGatherers
    // floors the maximum the same way.
    int min = Mathf.FloorToInt(mGatherMinMax.GetAmount(resourceID));
    return min;
  }

  public int GetMaximumNumberGatherers(int resourceID)
  {
    int max = Mathf.FloorToInt(mGatherMinMax.GetMaximum(resourceID));
    return max;
  }
}
