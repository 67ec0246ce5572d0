/*
 * Times a run from rest to TargetSpeed. The timer starts once rounded velocity is 0, FakeVeloKmh
 * is at least 0.25 and throttle exceeds 0.1, and it stops once FakeVeloKmh reaches TargetSpeed.
 */
using UnityEngine;

public class Dragrace : MonoBehaviour {

	public float	TargetSpeed = 100f;
	public float	AccelerationTime;

	private float	_start;
	private Drivetrain _drive;
	private bool	_stationary;

	// Use this for initialization
	void Start () {
		_drive = GetComponent<Drivetrain>();
	}
	
	// Update is called once per frame
	void Update () {
		_stationary = Mathf.RoundToInt(_drive.velo) == 0;
		// A _start of 0 means no run is being timed.
		if(_start == 0)
		{
			if(_drive.FakeVeloKmh >= 0.25f && _stationary && _drive.throttle > 0.1f)
			{
				_start = Time.time;
			}
		} else {
			if(_drive.FakeVeloKmh >= TargetSpeed) {
				AccelerationTime = Time.time - _start;
				Debug.Log ("Time 0-" + TargetSpeed + " : " + AccelerationTime);
				_start = 0f;
			}
		}
	}
}
