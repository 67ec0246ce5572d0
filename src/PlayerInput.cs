using UnityEngine;

/// <summary>
/// Base of the steering schemes. Reads the virtual axes (Vertical: throttle above 0, brake below;
/// Horizontal: steering; Jump: handbrake) and keeps the indicator and horn actions that Update fires.
/// </summary>
public class PlayerInput : MonoBehaviour
{
	/// <summary>
	/// The scheme's on-screen controls, shown by Initialize.
	/// </summary>
	public GameObject Controls;

	protected SSTools.Callback _DirLeftAction;
	protected SSTools.Callback _DirRightAction;
	protected SSTools.CallbackArg _HornAction;

	public virtual void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput)
	{
		float v = Input.GetAxisRaw("Vertical");
		throttleInput = Mathf.Max(0, v);
		brakeInput = Mathf.Max(0, -v);
		steerInput = Input.GetAxisRaw("Horizontal");
		handbrakeInput = Input.GetButton("Jump") ? 1 : 0;
	}

	public virtual void BindCallbacks(SSTools.Callback dirleft, SSTools.Callback dirright, SSTools.CallbackArg horn, SSTools.CallbackArg engine)
	{
		_DirLeftAction = dirleft;
		_DirRightAction = dirright;
		_HornAction = horn;
	}

	/// <summary>
	/// The keyboard's indicators (Q, E) and horn (H).
	/// </summary>
	protected virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Q) && _DirLeftAction != null)
			_DirLeftAction();
		if (Input.GetKeyDown(KeyCode.E) && _DirRightAction != null)
			_DirRightAction();
		if (Input.GetKeyDown(KeyCode.H) && _HornAction != null)
			_HornAction(true);
		if (Input.GetKeyUp(KeyCode.H) && _HornAction != null)
			_HornAction(false);
	}

	public void Initialize()
	{
		if (Controls != null)
			Controls.SetActive(true);
	}
}
