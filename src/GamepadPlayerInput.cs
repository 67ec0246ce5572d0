/*
 * Turns gamepad axes into throttle, brake and steering values, and fires the turn-signal and horn
 * callbacks from buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GamepadPlayerInput : PlayerInput {

	private bool			_brake;
	private bool			_throttle;

	public override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput)
	{
		throttleInput = 0;
		steerInput = 0;
		brakeInput = 0;
		handbrakeInput = 0;

		// An axis stays at 0 output until it has once moved past 0.1; after that the flag never
		// resets and (i+1)/2 maps -1, 0 and 1 to 0, 0.5 and 1.
		float i = Input.GetAxisRaw("ThrottleAxis") ;
		
		if(Mathf.Abs(i) > 0.1f) {
			_throttle = true;
		}
		
		i += 1;
		if(_throttle)
		{
			throttleInput = Mathf.Lerp(0, 1, i/2);
		}

		i = Input.GetAxisRaw("BrakeAxis") ;
		
		if(Mathf.Abs(i) > 0.1f) {
			_brake = true;
		}
		
		i += 1;
		if(_brake)
		{
			brakeInput = Mathf.Lerp(0, 1, i/2);
		}

		steerInput += Input.GetAxisRaw("SteeringAxis");
		// Steering below 0.2 in magnitude is treated as zero.
		if(Mathf.Abs(steerInput) < 0.2f)
			steerInput = 0;
	}

	public override void BindCallbacks(SSTools.Callback dirleft, SSTools.Callback dirright, SSTools.CallbackArg horn, SSTools.CallbackArg engine)
	{
		base.BindCallbacks(dirleft, dirright, horn, engine);
	}

	protected override void Update()
	{
		base.Update();

		if(Input.GetButtonDown("DirLeft")) {
			_DirLeftAction();
		}
		if(Input.GetButtonDown("DirRight")) {
			_DirRightAction();
		}

		if(Input.GetButtonDown("Horn")) {
			_HornAction(true);
		}
		// The horn gets true on press and false on release.
		if(Input.GetButtonUp("Horn")) {
			_HornAction(false);
		}
	}
}
