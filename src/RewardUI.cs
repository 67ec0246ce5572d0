/*
 * Shows a delivered job's summary and pays out on OK. Show stores the reward, bonus and callbacks
 * and fills the labels, UpdateAdStatus records when the ad bonus is consumed, and OnOk hides the
 * panel and passes the total to the callback.
 */
using UnityEngine;

/// <summary>
/// The summary of a delivered job: reward, distance, fuel, bonus and challenge. OK pays the reward, with the
/// bonus once an ad paid it.
/// </summary>
public class RewardUI : MonoBehaviour
{
	public UILabel RewardLbl;
	public UILabel DistanceLbl;
	public UILabel FuelLbl;
	public UILabel BonusLbl;
	public UILabel ChallengeLbl;
	public UIButton BonusBtn;

	private int _reward;
	private int _bonus;
	private bool _bonusPaid;
	private SSTools.CallbackArg _okCallback;
	private SSTools.Callback _bonusCallback;

	public void Show(int adValue, bool ads, int reward, int distanceKm, int fuel, int bonus, string challengeObjective, int challengePrev, int challengeChange, SSTools.CallbackArg okCallback, SSTools.Callback bonusCallback)
	{
		_reward = reward;
		_bonus = bonus;
		_bonusPaid = false;
		_okCallback = okCallback;
		_bonusCallback = bonusCallback;
		gameObject.SetActive(true);
		RewardLbl.text = "$" + reward;
		DistanceLbl.text = distanceKm + " km";
		FuelLbl.text = fuel + " L";
		ChallengeLbl.text = challengeObjective + ": " + challengePrev + " + " + challengeChange;
		UpdateAdStatus(ads, adValue, false);
		UIHelper.Instance.AddAll(transform, true);
	}

	public void UpdateAdStatus(bool ads, int adValue, bool consumed)
	{
		// The |= keeps the bonus paid once set; a later call with consumed false cannot undo it.
		_bonusPaid |= consumed;
		BonusLbl.text = _bonusPaid ? "Bonus $" + _bonus + " paid!" : ads ? "View an ad for the bonus of $" + _bonus : "Bonus not available";
		BonusBtn.isEnabled = ads && !_bonusPaid;
	}

	public void OnBonus()
	{
		_bonusCallback();
	}

	public void OnOk()
	{
		UIHelper.Instance.RemoveAll(transform);
		gameObject.SetActive(false);
		// For example, with reward 300 and bonus 50 this pays 350 if an ad paid the bonus, else
		// 300.
		_okCallback(_reward + (_bonusPaid ? _bonus : 0));
	}
}
