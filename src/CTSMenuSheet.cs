using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A menu sheet that sells: shows the player's funds, and buys in-app items through the billing service
/// and the game server.
/// </summary>
public class CTSMenuSheet : MenuSheet
{
	public GameObject Locked;
	public GameObject BuyIAP;
	public UILabel Funds;

	protected APIManager _api;

	protected override void Awake()
	{
		base.Awake();
		_api = _manager.GetComponent<APIManager>();
	}

	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted();
		UpdateFunds();
		BuyIAP.SetActive(!string.IsNullOrEmpty(GetActiveIAPItem()));
	}

	protected void UpdateFunds()
	{
		Funds.text = "$" + _local.Funds.ToString();
	}

	/// <summary>
	/// Only a paid purchase is told to the server, whose answer goes to OnBuyIAPCompleted.
	/// </summary>
	protected void DoBuyIAP(string iapId)
	{
		IAPManager.Instance.Buy(iapId, delegate(bool paid)
		{
			if (!paid)
			{
				_manager.Notification.Add("The purchase was not completed!", false);
				return;
			}
			Dictionary<string, object> parms = new Dictionary<string, object>();
			parms.Add("id", _local.ActiveProfile.ID);
			parms.Add("iap", iapId);
			_api.SendRequest("/buyitem/", parms, OnBuyIAPCompleted);
		});
	}

	public virtual void OnBuyIAPCompleted(APIResponse r)
	{
		if (r.IsResponseSuccess())
		{
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			_local.AddItem(SSTools.GetDictInt("itemid", r.Dict));
			_local.Save(_data);
			UpdateFunds();
			_manager.Notification.Add("Thank you for your purchase!", true);
		}
		else
		{
			_manager.Notification.Add("Transaction failed, please try again later!", false);
		}
	}

	/// <summary>
	/// The in-app product of the item the sheet shows, if any; the IAP button shows only then.
	/// </summary>
	protected virtual string GetActiveIAPItem()
	{
		return null;
	}
}
