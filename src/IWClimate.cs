using UnityEngine;

/// <summary>
/// Time of day, running over DayLength seconds, night, and rain that CanRain allows. RainCallback gets
/// { raining, outside }: rain falls on the vehicle only outside.
/// </summary>
public class IWClimate : MonoBehaviour
{
	private static IWClimate _instance;

	public event SSTools.CallbackArg RainCallback;

	public static IWClimate Instance { get { return _instance; } }
	public bool CanRain { get; set; }
	public float DayLength { get; set; }
	public bool Snow { get; private set; }
	public bool Outside { get; private set; }
	public bool Raining { get; private set; }

	/// <summary>
	/// 0 to 1 from midnight.
	/// </summary>
	public float TimeOfDay { get; private set; }

	public bool Night
	{
		get { return TimeOfDay < 0.25f || TimeOfDay > 0.75f; }
	}

	void Awake()
	{
		_instance = this;
		DayLength = 1200f;
		Outside = true;
	}

	void Update()
	{
		TimeOfDay = Mathf.Repeat(TimeOfDay + Time.deltaTime / DayLength, 1f);
	}

	public void SetTime(float t)
	{
		TimeOfDay = t;
	}

	public void SetState(bool snow, bool outside)
	{
		Snow = snow;
		Outside = outside;
		if (Raining && RainCallback != null)
			RainCallback(new object[] { Raining, Outside });
	}

	public void SwitchRain()
	{
		if (!CanRain && !Raining)
			return;
		Raining = !Raining;
		if (RainCallback != null)
			RainCallback(new object[] { Raining, Outside });
	}
}
