/// <summary>
/// The toll dialog: pay the gate's price, or view an ad to pass free.
/// </summary>
public class TollUI : HelpUI
{
	public void Show(int adValue, IWTollGate gate, bool ads, SSTools.Callback buyCallback, SSTools.Callback adsCallback, SSTools.Callback cancelCallback)
	{
		Show(adValue * gate.PriceInAdValue, ads, buyCallback, adsCallback, cancelCallback);
		AdLbl.text = ads ? "View ad to pass free!" : "Free pass not available!";
	}
}
