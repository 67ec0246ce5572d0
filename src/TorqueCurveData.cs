/// <summary>
/// One point of an engine torque curve: torque at an rpm.
/// </summary>
[System.Serializable]
public class TorqueCurveData
{
	public int rpm;
	public int torque;
}
