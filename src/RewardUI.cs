using UnityEngine;

/// <summary>
/// The summary of a delivered job.
/// </summary>
public class RewardUI : MonoBehaviour
{
	public void Show(int adValue, bool ads, int reward, int distanceKm, int fuel, int bonus, string challengeObjective, int challengePrev, int challengeChange, SSTools.CallbackArg okCallback, SSTools.Callback bonusCallback) { }
	public void UpdateAdStatus(bool ads, int adValue, bool consumed) { }
}
