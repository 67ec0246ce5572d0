using UnityEngine.Advertisements;

/// <summary>
/// The game's access to the ads service: the banner and rewarded videos.
/// </summary>
public class AdsManager
{
	public void ShowBanner(bool show)
	{
		Advertisement.ShowBanner(show);
	}

	public bool IsRewardedVideoReady()
	{
		return Advertisement.IsReady();
	}

	/// <summary>
	/// The callback runs only when the video was watched to its end.
	/// </summary>
	public void ShowRewardedVideo(SSTools.Callback onRewarded)
	{
		Advertisement.Show(delegate(bool finished)
		{
			if (finished)
				onRewarded();
		});
	}

	public bool IsAdVisible()
	{
		return Advertisement.isShowing;
	}

	/// <summary>
	/// The ads service keeps nothing across a pause, so there is nothing to hand on.
	/// </summary>
	public void OnPause(bool pause)
	{
	}
}
