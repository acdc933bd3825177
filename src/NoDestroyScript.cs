using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Lives on the persistent "NoDestroy" object and shows the rewarded ads.
/// </summary>
public class NoDestroyScript : MonoBehaviour
{
	/// <summary>
	/// A finished ad counts towards today's adsCount and pays one free random item.
	/// </summary>
	public void ShowRewardedAd(int adsCount)
	{
		ShowOptions options = new ShowOptions();
		options.resultCallback = delegate (ShowResult result)
		{
			if (result == ShowResult.Finished)
			{
				PlayerPrefs.SetInt("adsCount", adsCount + 1);
				// This object outlives scenes, so the scene's MainScript is looked up each time.
				FindObjectOfType<MainScript>().randomItem();
			}
		};
		Advertisement.Show("rewardedVideo", options);
	}
}
