/*
 * Engine asset built on a torque curve of rpm/torque points. GetTorqueAtRpm finds the first point
 * at or above the rpm and interpolates from the point before it. GetMaxPower and GetMaxTorque
 * either scan the stored points or sample that interpolated curve every step rpm.
 */
using UnityEngine;

[CreateAssetMenu]
public class EngineData : ScriptableObject {
	public string Name;
	public float  FuelConsumption;
	// Data
	[SerializeField, HideInInspector]
	public TorqueCurveData[]	TorqueCurve;

	public int GetTorqueAtRpm(int rpm)
	{
		return GetTorqueAtRpm(rpm, TorqueCurve);
	}

	/// <summary>
	/// The points must be in ascending rpm order; a null or empty curve gives 0.
	/// </summary>
	public static int GetTorqueAtRpm(int rpm, TorqueCurveData[] TorqueCurve)
	{
		if(TorqueCurve == null || TorqueCurve.Length == 0) {
			return 0;
		}
		int max = -1;
		int min = -1;
		
		for(int ix = 0; ix < TorqueCurve.Length; ix++)
		{
			if(rpm <= TorqueCurve[ix].rpm)
			{
				max = ix;
				min = ix-1;
				break;
			}
		}
		// Up to the first point, torque ramps from 0 at 0 rpm; e.g. first point (1000 rpm, 400) at
		// 500 rpm gives 200.
		if(max == 0) {
			return Mathf.RoundToInt(Mathf.Lerp(0, TorqueCurve[0].torque, 1f - (TorqueCurve[0].rpm - rpm) / (float)TorqueCurve[0].rpm));
		} else if(max == -1) {
			// Above the last point torque falls off linearly from it, reaching 0 at 10000 rpm.
			return Mathf.RoundToInt(Mathf.Lerp(0, TorqueCurve[TorqueCurve.Length-1].torque, (10000 - rpm) / (float)(10000 - TorqueCurve[TorqueCurve.Length-1].rpm)));
		}
		// E.g. points (1000,400) and (2000,600) at 1500 rpm give t = (1000-1500)/(1000-2000) =
		// 0.5, so 500.
		return Mathf.RoundToInt(Mathf.Lerp(TorqueCurve[min].torque, TorqueCurve[max].torque, (TorqueCurve[min].rpm - rpm) / (float)(TorqueCurve[min].rpm - TorqueCurve[max].rpm)));
	}

	public static void GetMaxPower(TorqueCurveData[] data, out int max, out int rpm, int step = -1)
	{
		max = int.MinValue;
		rpm = 0;
		if(step == -1) {
			foreach(TorqueCurveData tcd in data)
			{
				// torque*rpm/9548.8 converts N·m and rpm to kW, and the 1.359 factor applied
				// afterwards turns kW into metric horsepower; because the comparison is >=, a tie
				// goes to the later rpm.
				int hp = Mathf.RoundToInt((tcd.torque * tcd.rpm) / 9548.8f);
				if(hp >= max) {
					max = hp;
					rpm = tcd.rpm;
				}
			}
			max = Mathf.RoundToInt(max * 1.359f);
		} else {
			// Samples step, 2*step and so on, up to just past the last point's rpm.
			for(int ix = step; ix < data[data.Length-1].rpm + step; ix += step)
			{
				int hp = Mathf.RoundToInt((GetTorqueAtRpm(ix, data) * ix) / 9548.8f);
				if(hp >= max) {
					max = hp;
					rpm = ix;
				}
			}
			max = Mathf.RoundToInt(max * 1.359f);
		}
	}
	
	public static void GetMaxTorque(TorqueCurveData[] data, out int max, out int rpm, int step = -1)
	{
		max = 0;
		rpm = 0;
		if(step == -1) {
			foreach(TorqueCurveData tcd in data)
			{
				int torque = tcd.torque;
				if(torque >= max) {
					max = torque;
					rpm = tcd.rpm;
				}
			}
		} else {
			for(int ix = step; ix < data[data.Length-1].rpm + step; ix += step)
			{
				int torque = GetTorqueAtRpm(ix, data);
				if(torque >= max) {
					max = torque;
					rpm = ix;
				}
			}
		}
	}
}
