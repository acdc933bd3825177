// Stand-in for the Unity Ads service (UnityEngine.Advertisements), not the service: only the
// members NoDestroyScript calls. No video plays: every ad counts as watched to the end at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static void Show(string placementId, ShowOptions showOptions)
		{
			showOptions.resultCallback(ShowResult.Finished);
		}
	}
}
