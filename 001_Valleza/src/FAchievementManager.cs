using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The achievements named in the achievements file and the player's progress on each, from 0 to
/// 100.
/// </summary>
public static class FAchievementManager
{
	static Dictionary<string, FAchievement> mAchievements = new Dictionary<string, FAchievement> ();

	public static Dictionary<string, FAchievement> Achievements {
		get { return mAchievements; }
	}

	public static bool Init (string filename)
	{
		XmlElement root = FUtil.LoadXmlAsset (filename);
		if (root == null) {
			return false;
		}
		mAchievements.Clear ();
		foreach (XmlElement element in root.SelectNodes ("Achievement")) {
			string id = element.GetAttrib ("ID");
			if (FUtil.Valid (id)) {
				mAchievements [id] = new FAchievement (id, FAchievement.cMinProgress);
			}
		}
		return true;
	}

	public static FAchievement GetAchievement (string id)
	{
		return mAchievements.Get (id);
	}

	public static bool IsComplete (string id)
	{
		FAchievement achievement = GetAchievement (id);
		return achievement != null && achievement.IsComplete;
	}

	/// <summary>
	/// Moves the Guardian achievements on by the defensive battles won.
	/// </summary>
	public static void CheckDefensiveBattles ()
	{
		float won = FStat.DefensiveBattlesWon.Value;
		SetProgress (FAchievement.cIDGuardian1, won / FAchievement.cGoalGuardian1 * FAchievement.cMaxProgress);
		SetProgress (FAchievement.cIDGuardian2, won / FAchievement.cGoalGuardian2 * FAchievement.cMaxProgress);
		SetProgress (FAchievement.cIDGuardian3, won / FAchievement.cGoalGuardian3 * FAchievement.cMaxProgress);
	}

	/// <summary>
	/// Sets the progress, kept between 0 and 100, of an achievement the file names; others are
	/// ignored.
	/// </summary>
	public static void SetProgress (string id, float progress)
	{
		FAchievement achievement = GetAchievement (id);
		if (achievement != null) {
			achievement.Progress = UnityEngine.Mathf.Clamp (progress, FAchievement.cMinProgress, FAchievement.cMaxProgress);
		}
	}
}
