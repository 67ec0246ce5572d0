using UnityEngine;

/// <summary>
/// The fuel dialog: pay to fill the tank, or view an ad for the fuel an ad is worth. The callbacks get the
/// litres.
/// </summary>
public class BuyFuelUI : HelpUI
{
	public void Show(float tankCapacity, float currentFuel, int fuelPrice, int adValue, bool ads, SSTools.CallbackArg buyCallback, SSTools.CallbackArg adsCallback, SSTools.Callback cancelCallback)
	{
		int amount = Mathf.FloorToInt(tankCapacity - currentFuel);
		int adAmount = Mathf.FloorToInt(Mathf.Min(amount, adValue / fuelPrice));
		Show(amount * fuelPrice, ads, delegate { buyCallback(amount); }, delegate { adsCallback(adAmount); }, cancelCallback);
		PayLbl.text = "Pay $" + (amount * fuelPrice) + " for " + amount + " L";
		AdLbl.text = ads ? "View ad for " + adAmount + " L free!" : "Free fuel not available!";
	}
}
