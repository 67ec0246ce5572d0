// Stand-in for the ads service: a banner that is shown or hidden, and a rewarded video that is always
// ready and, when shown, plays to its end and reports it.
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool isShowing { get; private set; }
		public static bool bannerShowing { get; private set; }

		public static bool IsReady() => true;
		public static void ShowBanner(bool show) => bannerShowing = show;

		public static void Show(Action<bool> finished)
		{
			isShowing = true;
			Debug.Log("[ad: rewarded video]");
			finished(true);
			isShowing = false;
		}
	}
}
