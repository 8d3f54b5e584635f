// Stands in for UniRate, a third-party app-rating plugin that can't be had here. Not the plugin
// itself: it only opens the store's rating page of this app when the network is reachable.
using UnityEngine;

public class UniRate
{
	static UniRate s_instance;

	public static UniRate Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new UniRate();
			return s_instance;
		}
	}

	public void RateIfNetworkAvailable()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
			Application.OpenURL("market://details?id=" + Application.identifier);
	}
}
