using UnityEngine;

/// <summary>
/// Moves the driver's camera (the vehicle's first) up, down, forward and back; done calls back.
/// </summary>
public class AdjustSeatUI : MonoBehaviour
{
	public float Step = 0.05f;

	private Transform _seat;
	private SSTools.Callback _onCompleted;

	public void Show(VehicleInputManager vim, SSTools.Callback onCompleted)
	{
		_seat = vim.Cameras[0].transform;
		_onCompleted = onCompleted;
		gameObject.SetActive(true);
		UIHelper.Instance.AddAll(transform, true);
	}

	public void OnUp() { Move(Vector3.up); }
	public void OnDown() { Move(-Vector3.up); }
	public void OnForward() { Move(Vector3.forward); }
	public void OnBack() { Move(-Vector3.forward); }

	private void Move(Vector3 direction)
	{
		_seat.localPosition += direction * Step;
	}

	public void OnDone()
	{
		UIHelper.Instance.RemoveAll(transform);
		gameObject.SetActive(false);
		_onCompleted();
	}
}
