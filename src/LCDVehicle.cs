using UnityEngine;

/// <summary>
/// LCD (Liquid Crystal Display) provides information on these vehicle parms:
/// 
/// Vehicle Name
/// Engine power and revs for max power (passed in)
/// Engine torque and revs for max torque (passed in)
/// Number of gears
/// Number of jobs
/// </summary>
public class LCDVehicle : MonoBehaviour {
	public UILabel VehicleName;
	public UILabel EnginePower;
	public UILabel Property1;
	public UILabel Property2;
	public UILabel Property3;
	public UILabel Mileage;

	public void SetVehicle(VehicleProperties vp, Drivetrain drive) {
		if (vp && drive) {
			VehicleName.text = vp.Name;
			
			int mp, mp_rpm;
			
			var torqueCurve = vp.GetTorqueCurve();
			
			EngineData.GetMaxPower(torqueCurve, out mp, out mp_rpm, 100);
			
			EnginePower.text = mp.ToString() + "HP @ " + mp_rpm + "RPM";
			
			int mt, mt_rpm;
			
			EngineData.GetMaxTorque(torqueCurve, out mt, out mt_rpm, 100);
			
			Property1.text = mt.ToString() + "Nm @ " + mt_rpm + "RPM";
			// As in LCDUpgrade, two entries of the gear array are excluded from the count.
			Property2.text = (vp.GetGears().Length - 2).ToString() + " gears";
			Property3.text = vp.Jobs.ToString() + ((vp.Jobs == 1) ? " job" : " jobs");
			// Mileage is divided by 1000 with integer division, so 1999 shows as "1 km".
			Mileage.text = (vp.Mileage / 1000) + " km";
		}
		else {
			VehicleName.text = "-";
			EnginePower.text = "-hp";
			Property1.text = string.Empty;
			Property2.text = string.Empty;
			Property3.text = string.Empty;
			Mileage.text = "-km";
		}
	}
}
