using System.Collections.Generic;
using System.Collections;

using UnityEngine;

/// <summary>
/// This is the main chassis menu sheet which allows users to buy and configure their chassis.
/// 
/// This class works in conjunction with the GarageSheet class. Please see that class for further documentation.
/// </summary>
public class ChassisSheet : CTSMenuSheet {
	/// <summary>
	/// This prefab displays the information of a particular chassis.
	/// </summary>
	public GameObject MenuItemPrefab;

	/// <summary>
	/// The grid that will be used to position the menu item prefabs.
	/// </summary>
	public UIGrid Grid;

	/// <summary>
	/// This UI object will allow users to scroll through the different vehicles (chassis) that they can view and buy, that are attached to the character prefab.
	/// </summary>
	public UICenterOnChild CoC;

	/// <summary>
	/// If a chassis has a cost set then it will be displayed here.
	/// </summary>
	public UILabel ItemPrice;

	/// <summary>
	/// A button that allows users to buy, sell, or select the chassis that it is currently showing.
	/// </summary>
	public UIButton BuySellBtn;

	/// <summary>
	/// The color of the chassis when centered.
	/// </summary>
	public Color CenteredColor;

	/// <summary>
	/// The default color when the chassis is not centered.
	/// </summary>
	public Color DefaultColor;

	/// <summary>
	/// A pointer back to the garage sheet.
	/// </summary>
	public GarageSheet Garage;
	

	/// <summary>
	/// Set by OnFadeInStarted and consumed once by the next Update, so grid layout and centring
	/// wait until the rebuilt children exist.
	/// </summary>
	private bool _init = false;
	
	private Transform _initialCenterOn = null;

	private ChassisProperties _current;
	private VehicleProperties _vehicle;
	private VehicleInputManager _vim;
	
	private int _prevChassis = 0;

	/// <summary>
	/// Provide the vehicle input manager of the vehicle we want to work with.
	/// </summary>
	public VehicleInputManager VIM {
		// Switching to another vehicle drops the remembered chassis so the next fade-in starts
		// from that vehicle's own chassis.
		set { if (_vim != value) _current = null; _vim = value; }
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		CoC.onFinished += new SpringPanel.OnFinished(this.OnCenterFinished);
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update() {
		base.Update();
		
		// Anchors are refreshed before Grid.Reposition, so the centring target gets its final
		// position before CenterOn.
		if (_init) {
			_init = false;

			var p = NGUITools.FindInParents<UIPanel>(Grid.gameObject);
			p.UpdateAnchors();

			Grid.Reposition();

			CoC.CenterOn(_initialCenterOn);
		}
	}

	/// <summary>
	/// When parent sheet is visible, this event is triggered, so we can do any initialization here.
	/// </summary>
	public override void OnFadeInStarted() {
		base.OnFadeInStarted();

		var childs = Grid.GetChildList();
		
		foreach (var child in childs) {
			// DestroyImmediate is used so the old items are gone before the new ones are added in
			// the same call and counted by the grid.
			GameObject.DestroyImmediate(child.gameObject);
		}

		if (_current == null) {
			_current = _vim.GetChassis();
		}

		var chassis = new List<ChassisProperties>(_vim.Chassis);
		// Order is by unlock jobs, then price, then name. Example: (0 jobs, $500) comes before (0
		// jobs, $900), which comes before (3 jobs, $0).
		chassis.Sort(delegate(ChassisProperties x, ChassisProperties y) {
			if (x.UnlockValue == y.UnlockValue) {
				if (x.Price == y.Price) {
					return x.Name.CompareTo(y.Name);
				}
				return x.Price - y.Price;
			}
			return x.UnlockValue - y.UnlockValue;
		});
		
		foreach (var item in chassis) {
			var m = NGUITools.AddChild(Grid.gameObject, MenuItemPrefab);
			var l = m.GetComponentInChildren<UILabel>();
			l.text = item.Name;
			var t = m.GetComponent<Tag>();
			t.ObjectValue = item;
			// If no chassis matches _current, _initialCenterOn keeps its earlier value from a
			// previous fade-in.
			if (_current.ID == item.ID) {
				_initialCenterOn = m.transform;
			}
		}

		// This records the chassis active on entry, so OnPrevButton can tell whether the player
		// changed it.
		_prevChassis = _vehicle.ActiveChassis;
		
		_init = true;
	}

	public override void ActivateSheet() {
		base.ActivateSheet();

		_vehicle = _data.GetVehicle(_local.VehicleID);
	}
	
	public override void DeactivateSheet() {
		base.DeactivateSheet();

		if (_data) {
			_local.Save(_data);
		}
	}

	/// <summary>
	/// Our scrollview callback.
	/// </summary>
	private void OnCenterFinished() {
        var o = CoC.centeredObject;
        
		if (o == null) {
			return;
		}
		
		var t = o.GetComponent<Tag>();

		if (t == null) {
			return;
		}

		// Every label is reset first, so only the centred item keeps CenteredColor.
		for (int i = 0; i < Grid.transform.childCount; i++) {
			var q = Grid.transform.GetChild(i);
			q.GetComponentInChildren<UILabel>().color = DefaultColor;
        }

		var l = o.GetComponentInChildren<UILabel>();
		l.color = CenteredColor;

		var p = t.ObjectValue as ChassisProperties;

		UpdateBuySellInfo(p);

		_current = p;
    }
	
	/// <summary>
	/// Called on event on Object Selection
	/// </summary>
	private void UpdateBuySellInfo(ChassisProperties p) {
		// A negative price marks an item that can only be bought through IAP, so such an item
		// always counts as locked for the money button.
		bool locked = p.UnlockValue > _vehicle.Jobs || p.Price > _local.Funds || p.Price < 0;

		var l = BuySellBtn.GetComponentInChildren<UILabel>();
		
		if (p.Owned) {
			l.text = "Owned";
			l.color = DefaultColor;
			ItemPrice.text = string.Empty;

			// An owned chassis becomes active as soon as it is centred. The save happens in
			// DeactivateSheet.
			_vehicle.ActiveChassis = p.ID;
		}
		else {
			l.text = "Buy";
			l.color = Color.green;
			
			if (p.Price > 0) {
				ItemPrice.text = "$" + p.Price.ToString();
			} 
			else {
				ItemPrice.text = string.Empty;
			}
			
			// Update the status text
			var h = Locked.GetComponent<WidgetHelper>();
			
			if (p.UnlockValue > _vehicle.Jobs) {
				(h.Widgets[0] as UILabel).text = (p.UnlockValue - _vehicle.Jobs).ToString() + " jobs, $" + p.Price;
			} 
			else if (p.Price > _local.Funds) {
				(h.Widgets[0] as UILabel).text = "$" + (p.Price - _local.Funds).ToString() + " needed";
			} 
			else if (p.Price < 0) {
				if (!string.IsNullOrEmpty(p.IAPId)) {
					var mp = IAPManager.Instance.GetProduct(p.IAPId);
					(h.Widgets[0] as UILabel).text = mp.metadata.localizedDescription;                                        
				} else {
					(h.Widgets[0] as UILabel).text = string.Empty;
				}
			}
			else {
				(h.Widgets[0] as UILabel).text = string.Empty;
			}
		}
		
		// The IAP button shows for any unowned chassis that has an IAPId, whether or not it is
		// locked.
		BuyIAP.SetActive(!string.IsNullOrEmpty(p.IAPId) && !p.Owned);
		Locked.SetActive(locked && !p.Owned);

		BuySellBtn.isEnabled = !p.Owned && !locked;
		BuySellBtn.UpdateColor(true);

		// The active chassis is swapped only long enough to preview the mesh, then restored. An
		// unowned chassis is never left active.
		var current = _vehicle.ActiveChassis;

		// Apply the selection
		_vehicle.ActiveChassis = p.ID;

		// Temporarily preview this chassis on the vehicle
		_vim.SetChassis(_vehicle);

		// Reposition the vehicle
		_vim.SetBalancedSuspension(0.0f);

		// When p is owned, current already equals p.ID from above, so the owned choice stays in
		// place.
		_vehicle.ActiveChassis = current;
	}

	public void OnBuySellButton() {
		if (_current == null) {
			return;
		}

		// The button stays disabled until the callback runs UpdateBuySellInfo, which stops a
		// second request while one is pending.
		BuySellBtn.isEnabled = false;

		var parms = new Dictionary<string, object>();
		parms.Add("itemid", _current.ID);
		parms.Add("id", _local.ActiveProfile.ID);
		
		_api.SendRequest("/buyitem/", parms, BuyItemCallback);
	}
	
	private void BuyItemCallback(APIResponse r) {
		if (r.IsResponseSuccess()) {
			// Get our result
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			
			// Unlock our item
			var itemId = SSTools.GetDictInt("itemid", r.Dict);

			// The item id comes from the server reply, not from _current.
			var chassis = _vim.GetChassis(itemId);
			chassis.Owned = true;

			// The purchased item may no longer be the centred one by the time the reply arrives.
			// In that case only its Owned flag changes.
			if (_current == chassis) {
				UpdateBuySellInfo(chassis);

				// Activate the chassis
				_vehicle.ActiveChassis = _current.ID;
				_local.Save(_data);
			}
			
			// Show a message
			_manager.Notification.Add("You bought '" + chassis.Name + "'", true);
			UpdateFunds();

		} else if (r.Error == "errNoFunds") {
			_manager.Notification.Add("Not enough funds!", false);
			UpdateBuySellInfo(_current);
		} else {
			_manager.Notification.Add("Transaction failed, please try again later!", false);
			UpdateBuySellInfo(_current);
		}
	}
	
	private void SellItemCallback(APIResponse r) {
		if (r.IsResponseSuccess()) {
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			
			var itemId = SSTools.GetDictInt("itemid", r.Dict);
			var chassis = _vim.GetChassis(itemId);
			chassis.Owned = false;

			if (_current == chassis) {
				_vehicle.ActiveChassis = 0;
				_vim.SetChassis(_vehicle);
			}

			// Save the vehicle
			_local.Save(_data);
			
			// Show a message
			_manager.Notification.Add("You sell your '" + chassis.Name + "'", true);
			Funds.text = "$" + _local.Funds.ToString();

		}
		else if (r.Error == "errNoItem") {
			_manager.Notification.Add("You don't own this vehicle!", false);
		}
		else {
			_manager.Notification.Add("Transaction failed, please try again later!", false);
		}
	}

	/// <summary>
	/// Starts the in-app purchase of the current chassis.
	/// </summary>
	public void OnBuyIAP() {
		DoBuyIAP(_current.IAPId);
	}
	
	public override void OnBuyIAPCompleted(APIResponse r) {
		base.OnBuyIAPCompleted(r);

		// Reload the current item.
		if (r.IsResponseSuccess()) {
			this.UpdateBuySellInfo(_current);
		}
	}

	protected override string GetActiveIAPItem() {
		if (_current != null && !string.IsNullOrEmpty(_current.IAPId)) {
			return _current.IAPId;
		}
		return base.GetActiveIAPItem();
	}
	
	public override void OnPrevButton() {
		// A warning is shown only when the chassis changed and the vehicle state holds a trailer,
		// that is, an active job.
		if (_prevChassis != _vehicle.ActiveChassis) {
			var s = _vehicle.State as IDictionary;
			
			if (s.Contains("trailer")) {
				MessageManager.Instance.AddMessage(
				    "You will lose your active job when you change chassis!\nDo you want to continue?",
				    "Warning!",
					new SSTools.Callback(OnYes), "Yes",
					new SSTools.Callback(OnCancel)
				);
				
				return;
			}
		}
		
		base.OnPrevButton();
	}
	
	private void OnYes() {
		// Reset any assigned trailers
		var s = _vehicle.State as IDictionary;
		
		if (s != null && s.Contains("trailer")) {
			s.Remove("trailer");
			_local.Save(_data);
		}
		
		// This calls the base directly to avoid re-entering the override's warning check.
		base.OnPrevButton();
	}
	
	/// <summary>
	/// The carousel re-centres on the entry chassis, and OnCenterFinished then makes it active
	/// again.
	/// </summary>
	private void OnCancel() {
		for (int i = 0; i < Grid.transform.childCount; i++) {
			var q = Grid.transform.GetChild(i);
			var t = q.GetComponent<Tag>();
			var chassis = t.ObjectValue as ChassisProperties;
			
			if (chassis.ID == _prevChassis) {
				CoC.CenterOn(q);
				break;
			}
		}
	}
}
