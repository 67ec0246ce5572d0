using UnityEngine;

/// <summary>
/// LCD provides information on these parms:
/// 
/// Name
/// Power - engine power in hp
/// Torque - engine torque in Nm
/// Shift - gearbox shift time
/// FuelConsumption - Fuel consumption in litres per 100km
/// TankSize - size of fuel tank in litres
/// </summary>
public class LCDEngine : MonoBehaviour {
	public UILabel Name;
	public UILabel Power;
	public UILabel Torque;
	public UILabel ShiftTime;
	public UILabel FuelConsumption;
	public UILabel TankSize;

	public void SetEngine(EngineProperties ep) {
		if (ep) {
			Name.text = ep.Name;
			Power.text = GetMaxPower(ep).ToString() + "HP";
			Torque.text = GetMaxTorque(ep).ToString() + "Nm";
			ShiftTime.text = "Shift time " + ep.ShiftTime.ToString() + "s";
			FuelConsumption.text = ep.FuelConsumption.ToString() + " L/100km";
			TankSize.text = "Tank " + ep.Tank.ToString() + "L";
		}
		else {
			Name.text = "-";
			// Note that the placeholder reads "kw", while the filled label reads "HP".
			Power.text = "-kw";
			Torque.text = "-Nm";
			ShiftTime.text = "Shift time -s";
			FuelConsumption.text = "-L/100km";
			TankSize.text = "Tank -L";
		}
	}
	
	public static int GetMaxPower(EngineProperties ep) {
		int mp = 0;
		
		foreach (var td in ep.TorqueCurve) {
			// kW = Nm × rpm / 9548.8. Example: 1000 Nm at 1900 rpm gives 199 kW.
			int p = Mathf.RoundToInt((td.torque * td.rpm) / 9548.8F);
			
			if (p > mp) {
				mp = p;
			}
		}
		
		// kW are converted to metric horsepower: 199 × 1.359 gives 270 HP. The input is the
		// rounded kW value.
		return Mathf.RoundToInt(mp * 1.359F);
	}
	
	public static int GetMaxTorque(EngineProperties ep) {
		int mt = 0;
		
		foreach (var td in ep.TorqueCurve) {
			if (td.torque > mt) {
				mt = td.torque;
			}
		}
		
		return mt;
	}
}
