// Stands in for a mobile ad service's interstitial ad (no ad SDK can be had here). Not an ad
// service: a request loads a blank interstitial at once, and showing it prints that it shows and
// uses it up.
using UnityEngine;

public class InterstitialAd
{
	readonly string _adUnitId;
	bool _loaded;

	public InterstitialAd(string adUnitId)
	{
		_adUnitId = adUnitId;
	}

	public void LoadAd()
	{
		_loaded = true;
		Headless.Print("ad: interstitial " + _adUnitId + " loaded");
	}

	public bool IsLoaded()
	{
		return _loaded;
	}

	public void Show()
	{
		if (!_loaded)
			return;
		_loaded = false;
		Headless.Print("ad: interstitial " + _adUnitId + " shown");
	}
}
