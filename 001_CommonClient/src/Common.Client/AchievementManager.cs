using Common.Api.Models;

namespace Common.Client
{
	public static class AchievementManager
	{
		/// <summary>Records the progress of an achievement: unlocks it on the server in the background.</summary>
		public static void ShowProgress(Achievements achievement)
		{
			_ = ServerClient.UnlockAchievementAsync(achievement);
		}
	}
}
