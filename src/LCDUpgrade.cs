/*
 * Fills three labels for an upgrade: its name, an effect summary from GetDescription, and the
 * upgrade it depends on; a null upgrade blanks all three. The summary joins engine power, fuel
 * change against the vehicle's own engine, gearbox figures and extra tank litres with commas.
 */
using UnityEngine;

/// <summary>
/// LCD provides information for Upgrade
/// 
/// Property - A selected property from an upgrade
/// </summary>
public class LCDUpgrade : MonoBehaviour {
	public UILabel Property1;
	public UILabel Property2;
	public UILabel Property3;

	public void Set(UpgradeProperties p, VehicleProperties vp) {
		if (p) {
			Property1.text = p.Name;
			Property2.text = GetDescription(p, vp);

			if (p.DependsOn != null) {
				Property3.text = "Requires '" + p.DependsOn.Name + "'";
			}
			else {
				Property3.text = string.Empty;
			}
		}
		else {
			Property1.text = string.Empty;
			Property2.text = string.Empty;
			Property3.text = string.Empty;
		}
	}

	private string GetDescription(UpgradeProperties p, VehicleProperties vp) {
		string r = string.Empty;
		
		if (p.Engine != null) {
			if (p.Engine.TorqueCurve != null && p.Engine.TorqueCurve.Length > 0) {
				int mrpm, mhp;
				
				EngineData.GetMaxPower(p.Engine.TorqueCurve, out mhp, out mrpm, -1);

				// Only positive power gets a "+"; a negative value already prints its own minus
				// sign.
				if (mhp > 0) {
					r += "+";
				}

				r += mhp + " HP";
				r += " @" + mrpm + "RPM";
			}

			if (p.Engine.FuelConsumption != 0.0F) {
				if (r.Length > 0) {
					r += ", ";
				}

				if (p.Engine.FuelConsumption > 0) {
					r += "+";
				}
				else {
					r += "-";
				}

				// Percent of the vehicle's consumption, e.g. -1.5 against 10 gives "-15%"; Abs
				// stops a doubled minus.
				r += Mathf.Abs(Mathf.RoundToInt(p.Engine.FuelConsumption * 100.0F / vp.Engine.FuelConsumption)) + "% fuel consumption";
			}
		}

		if (p.Gearbox != null) {
			if (p.Gearbox.Gears.Length > 2) {
				if (r.Length > 0) {
					r += ", ";
				}

				// Two entries are subtracted from the gear array, matching LCDVehicle's gear
				// count.
				r += (p.Gearbox.Gears.Length - 2) + " gears";
			}

			if (r.Length > 0) {
				r += ", ";
			}

			r += p.Gearbox.FinalDrive + " final drive, " + p.Gearbox.ShiftTime + " shift time";
		}

		if (p.FuelTank != 0.0F) {
			if (r.Length > 0) {
				r += ", ";
			}

			r += "+" + p.FuelTank + "L";
		}

		return r;
	}
}
