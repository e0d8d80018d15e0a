/*
 * Stores one achievement as an id and a progress value, and defines the string ids and goal
 * thresholds for the achievement set. Progress runs on a 0 to 100 scale. An achievement counts as
 * complete only when its progress equals 100 exactly. The goal constants are raw targets in
 * differing units, such as counts, hours and amounts. Nothing in this class converts between a
 * goal and a progress value.
 */
using System;

public class FAchievement
{
  /// <summary>
  /// Bounds of the progress scale; the constructor and the Progress setter store values as given
  /// and do not clamp them to this range.
  /// </summary>
  public const float cMinProgress = 0.0f;
  public const float cMaxProgress = 100.0f;

  // IDs
  public const string cIDCastleDefender = "CastleDefender";

  /// <summary>
  /// The tiered ids follow a base name plus 1, 2 or 3, and each tier has a matching goal constant
  /// below.
  /// </summary>
  public const string cIDHarvester1 = "Harvester1";
  public const string cIDHarvester2 = "Harvester2";
  public const string cIDHarvester3 = "Harvester3";

  public const string cIDGuardian1 = "Guardian1";
  public const string cIDGuardian2 = "Guardian2";
  public const string cIDGuardian3 = "Guardian3";

  public const string cIDIncorruptible1 = "Incorruptible1";
  public const string cIDIncorruptible2 = "Incorruptible2";
  public const string cIDIncorruptible3 = "Incorruptible3";

  public const string cIDLumberjack1 = "Lumberjack1";
  public const string cIDLumberjack2 = "Lumberjack2";
  public const string cIDLumberjack3 = "Lumberjack3";

  public const string cIDGolddigger1 = "Golddigger1";
  public const string cIDGolddigger2 = "Golddigger2";
  public const string cIDGolddigger3 = "Golddigger3";

  public const string cIDBanditSlayer = "BanditSlayer";

  public const string cIDMasterCraftsman1 = "MasterCraftsman1";
  public const string cIDMasterCraftsman2 = "MasterCraftsman2";
  public const string cIDMasterCraftsman3 = "MasterCraftsman3";

  public const string cIDLiberator1 = "Liberator1";
  public const string cIDLiberator2 = "Liberator2";
  public const string cIDLiberator3 = "Liberator3";

  public const string cIDCollector1 = "Collector1";
  public const string cIDCollector2 = "Collector2";
  public const string cIDCollector3 = "Collector3";


  public const string cIDManaManiac1 = "ManaManiac1";
  public const string cIDManaManiac2 = "ManaManiac2";
  public const string cIDManaManiac3 = "ManaManiac3";

  public const string cIDRescuer = "Rescuer";

  public const string cIDWarlord1 = "Warlord1";
  public const string cIDWarlord2 = "Warlord2";
  public const string cIDWarlord3 = "Warlord3";

  public const string cIDStonecutter1 = "Stonecutter1";
  public const string cIDStonecutter2 = "Stonecutter2";
  public const string cIDStonecutter3 = "Stonecutter3";

  public const string cIDVillageSavior = "VillageSavior";

  // goals
  public const int cGoalCollector1 = 2;
  public const int cGoalCollector2 = 8;
  public const int cGoalCollector3 = 16;

  /// <summary>
  /// Integer goals, unlike the float goals that follow; each tier's target is larger than the one
  /// before.
  /// </summary>
  public const int cGoalIncorruptible1 = 5; // no cages
  public const int cGoalIncorruptible2 = 10; // no cages
  public const int cGoalIncorruptible3 = 20; // no cages

  public const float cGoalMasterCraftsman1 = 5;
  public const float cGoalMasterCraftsman2 = 500;
  public const float cGoalMasterCraftsman3 = 5000;

  public const float cGoalLiberator1 = 1.0f; // 1 hour
  public const float cGoalLiberator2 = 5.0f; // 5 hours
  public const float cGoalLiberator3 = 15.0f; // 15 hours

  public const float cGoalWarlord1 = 5; // tier 5 pulls
  public const float cGoalWarlord2 = 500; // tier 5 pulls
  public const float cGoalWarlord3 = 5000; // tier 5 pulls

  public const float cGoalGuardian1 = 1; // armies
  public const float cGoalGuardian2 = 250; // armies
  public const float cGoalGuardian3 = 2500; // armies

  public const float cGoalHarvester1 = 1000;
  public const float cGoalHarvester2 = 10000;
  public const float cGoalHarvester3 = 100000;

  public const float cGoalLumberjack1 = 1000;
  public const float cGoalLumberjack2 = 10000;
  public const float cGoalLumberjack3 = 100000;

  public const float cGoalStonecutter1 = 1000;
  public const float cGoalStonecutter2 = 10000;
  public const float cGoalStonecutter3 = 100000;

  /// <summary>
  /// The third tier is a far larger jump here than for the harvester, lumberjack and stonecutter
  /// goals.
  /// </summary>
  public const float cGoalGolddigger1 = 5000;
  public const float cGoalGolddigger2 = 100000;
  public const float cGoalGolddigger3 = 10000000;

  public const float cGoalManaManiac1 = 5000;
  public const float cGoalManaManiac2 = 100000;
  public const float cGoalManaManiac3 = 10000000;

  /// <summary>
  /// Neither value is validated, so a null id or an out-of-range progress is stored unchanged.
  /// </summary>
  public FAchievement(string id, float progress)
  {
    ID = id;
    Progress = progress;
  }

  public string ID
  {
    get;
    set;
  }

  public float Progress
  {
    get;
    set;
  }

  public bool IsComplete
  {
    get
    {
      // Exact float equality: only progress set to exactly 100 counts, so 99.999 or 100.5 reports
      // not complete.
      return Progress == cMaxProgress;
    }
  }
}
