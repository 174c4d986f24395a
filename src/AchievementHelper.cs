using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reports achievements to the platform. AppleContainer unlocks every frame while a count stays at
/// zero, so each id is reported once.
/// </summary>
public static class AchievementHelper {

	static List<string> unlockedIds = new List<string> ();

	public static void UnlockAchievement (string _id) {
		if (!unlockedIds.Contains (_id)) {
			unlockedIds.Add (_id);
			Social.ReportProgress (_id, 100, (bool _success) => { });
		}
	}
}
