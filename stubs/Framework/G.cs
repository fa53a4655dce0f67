// Stand-in for the platform layer (G): ads (an ad stand-in: every ad completes at once, a
// rewarded one with success; the banner does nothing), sign-in (never authenticated),
// leaderboards (print what they would send) and the build settings (plain values; the URLs are
// placeholders).
using System;
using System.Collections;

public enum PublisherType
{
	Lanlarel,
	Pelnono,
	Norlavik,
	Linevungle
}

public enum ServiceType
{
	Google,
	GameCenter
}

public class AuthResult
{
	public bool IsSuccess;
	public bool IsGameCenterFail;
}

public class SocialInfo
{
	public string Id = string.Empty;
	public string Name = string.Empty;
}

public class RewardAdResult
{
	public bool IsSuccess;
}

public static class G
{
	public static void Init()
	{
	}

	public static class Ads
	{
		public static class RewardAd
		{
			public static IEnumerator ProcessShow(Action<RewardAdResult> callback, string placement)
			{
				Console.WriteLine("AD REWARD " + placement);
				callback(new RewardAdResult { IsSuccess = true });
				yield break;
			}
		}

		public static class InterstitialAd
		{
			public static IEnumerator ProcessShow(string placement, Action onClosed)
			{
				Console.WriteLine("AD INTERSTITIAL " + placement);
				if (onClosed != null)
				{
					onClosed();
				}
				yield break;
			}
		}

		public static class BannerAd
		{
			public static void Start()
			{
			}
		}
	}

	public static class Platform
	{
		public static ServiceType GameType = ServiceType.Google;

		public static bool IsAuth(ServiceType type)
		{
			return false;
		}

		public static IEnumerator ProcessAuth(ServiceType type, AuthResult result)
		{
			Console.WriteLine("SIGNIN " + type + " not authenticated");
			result.IsSuccess = false;
			yield break;
		}

		// Without sign-in there is no social info: Id stays empty.
		public static IEnumerator ProcessGetSocialInfo(ServiceType type, SocialInfo info)
		{
			yield break;
		}

		public static class Game
		{
			public static void ShowLeaderboardUi(string id)
			{
				Console.WriteLine("LEADERBOARD SHOW " + id);
			}

			public static void ReportLeaderboardScore(string id, int score)
			{
				Console.WriteLine("LEADERBOARD REPORT " + id + " " + score);
			}
		}
	}

	public static class BuildSettings
	{
		public static PublisherType PublisherType = PublisherType.Pelnono;
		public static string ProductName = "Block Puzzle";
		public static string PatchUrl_GOOGLE = "https://example.invalid/store";
		public static string ShareLink = "https://example.invalid/share";
		public static string LinkUrl_Media_FACEBOOK = "https://example.invalid/facebook";
		public static string LinkUrl_Media_YOUTUBE = "https://example.invalid/youtube";
	}
}
