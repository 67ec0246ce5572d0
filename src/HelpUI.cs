/*
 * Help popup offering payment or an ad. Show stores three callbacks, fills in the labels, enables
 * the ad button only when ads is true and fades in. Each choice acts at most once per Show,
 * guarded by _done, and then Hide fades out and deactivates the object.
 */
using UnityEngine;

public class HelpUI : MonoBehaviour {

	public UILabel				PayLbl;
	public UILabel				AdLbl;

	private bool			_done;

	private SSTools.Callback	_onBuyCallback;
	private SSTools.Callback	_onAdsCallback;
	private SSTools.Callback	_onCancelCallback;

	public void OnBuyMoney()
	{
		if(_done)
			return;

		if(_onBuyCallback != null)
			_onBuyCallback();
		
		Hide();
	}

	public void OnBuyAds()
	{
		if(_done) 
			return;

		if(_onAdsCallback != null)
			_onAdsCallback();
		
		Hide();
	}

	private void Hide()
	{
		// Play the tween
		TweenAlpha tween = GetComponent<TweenAlpha>();
		tween.SetOnFinished(delegate { 
			gameObject.SetActive(false);
		});
		tween.PlayReverse();
		
		UIHelper.Instance.RemoveAll(transform);
		_done = true;
	}
	public void OnBuyCancel()
	{
		if(_done)
			return;

		Hide();
		
		if(_onCancelCallback != null)
			_onCancelCallback();
	}

	public void Show(int adValue, bool ads, SSTools.Callback buyMoneyCallback, SSTools.Callback buyAdsCallback, SSTools.Callback cancelCallback)
	{
		_done = false;
		_onBuyCallback = buyMoneyCallback;
		_onAdsCallback = buyAdsCallback;
		_onCancelCallback = cancelCallback;

		gameObject.SetActive(true);

		AdLbl.text = ads ? "View ad to receive free help!" : "Free help not available!";
		PayLbl.text = "Pay $" + adValue;

		UIButton button = AdLbl.GetComponentInParent<UIButton>();
		button.isEnabled = ads;

		// Play the tween
		TweenAlpha tween = GetComponent<TweenAlpha>();
		// Removes the deactivate handler a previous Hide set, so the fade-in does not turn the
		// popup off.
		tween.onFinished.Clear();
		tween.value = 0;
		tween.PlayForward();
		
		UIHelper.Instance.AddAll(transform, true);
	}
}
