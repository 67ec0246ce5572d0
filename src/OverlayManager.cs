using UnityEngine;

/// <summary>
/// The full-screen fade: Alpha 1 is black. Fades run on real time, so they go on while the game is paused.
/// </summary>
public class OverlayManager : MonoBehaviour
{
	public float FadeTime = 0.5f;
	public float Alpha;

	private static OverlayManager _instance;
	private bool _playing;
	private float _target;
	private SSTools.Callback _callback;

	public static OverlayManager Instance { get { return _instance; } }

	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		if (!_playing)
			return;
		Alpha = Mathf.MoveTowards(Alpha, _target, Time.unscaledDeltaTime / FadeTime);
		if (Alpha != _target)
			return;
		_playing = false;
		SSTools.Callback callback = _callback;
		_callback = null;
		if (callback != null)
			callback();
	}

	public void SetBlack()
	{
		Alpha = 1f;
	}

	public bool IsPlaying()
	{
		return _playing;
	}

	public void DoFadeIn(SSTools.Callback callback)
	{
		Fade(0f, callback);
	}

	public void DoFadeOut(SSTools.Callback callback)
	{
		Fade(1f, callback);
	}

	/// <summary>
	/// Fades out, calls midCallback while the screen is black, fades in and calls endCallback.
	/// </summary>
	public void DoCycle(SSTools.Callback midCallback, SSTools.Callback endCallback = null)
	{
		Fade(1f, delegate
		{
			Fade(0f, endCallback);
			if (midCallback != null)
				midCallback();
		});
	}

	private void Fade(float target, SSTools.Callback callback)
	{
		_target = target;
		_callback = callback;
		_playing = true;
	}
}
