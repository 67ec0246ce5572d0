// Stand-in for vp_Timer (the UFPS timer): In() calls back once after that much game time; Cancel()
// stops it.
using UnityEngine;

public class vp_Timer : MonoBehaviour
{
	public delegate void Callback();

	private Callback _callback;
	private float _due;

	public static vp_Timer In(float delay, Callback callback)
	{
		var timer = new GameObject("vp_Timer").AddComponent<vp_Timer>();
		timer._callback = callback;
		timer._due = Time.time + delay;
		return timer;
	}

	public void Cancel() => Destroy(gameObject);

	private void Update()
	{
		if (Time.time < _due) return;
		Cancel();
		_callback();
	}
}
