/*
 * Tests three LCD components by wiring fresh UILabel objects into their label fields, feeding them
 * engine, upgrade or vehicle data built in code, and comparing each label's text with expected
 * strings. Each test also passes a null input and checks the placeholder text that replaces the
 * figures. The constructor resets the runtime before every test, so objects added in one test are
 * not seen by the next.
 */
using UnityEngine;
using Xunit;

public class LCDTests
{
	public LCDTests() => Play.Reset();

	/// <summary>
	/// Each call makes a new GameObject with its own label, so no two LCD fields share one.
	/// </summary>
	private static UILabel L() => Play.Add<UILabel>("label");

	[Fact]
	public void EngineLCDShowsTheEngineOrDashes()
	{
		var lcd = Play.Add<LCDEngine>("lcd");
		lcd.Name = L(); lcd.Power = L(); lcd.Torque = L(); lcd.ShiftTime = L(); lcd.FuelConsumption = L(); lcd.TankSize = L();
		var ep = Play.Add<EngineProperties>("engine");
		ep.Name = "D13";
		ep.TorqueCurve = Play.Curve(1000, 800, 1900, 1000);
		ep.FuelConsumption = 35;
		ep.Tank = 400;

		lcd.SetEngine(ep);
		Assert.Equal(new[] { "D13", "270HP", "1000Nm", "Shift time 0.5s", "35 L/100km", "Tank 400L" },
			new[] { lcd.Name.text, lcd.Power.text, lcd.Torque.text, lcd.ShiftTime.text, lcd.FuelConsumption.text, lcd.TankSize.text });

		// A null engine turns every figure into a dash but keeps the unit text around it.
		lcd.SetEngine(null);
		Assert.Equal(new[] { "-", "-kw", "-Nm", "Shift time -s", "-L/100km", "Tank -L" },
			new[] { lcd.Name.text, lcd.Power.text, lcd.Torque.text, lcd.ShiftTime.text, lcd.FuelConsumption.text, lcd.TankSize.text });
	}

	[Fact]
	public void UpgradeLCDDescribesPowerFuelGearboxAndTank()
	{
		var lcd = Play.Add<LCDUpgrade>("lcd");
		lcd.Property1 = L(); lcd.Property2 = L(); lcd.Property3 = L();
		var vp = Play.Add<VehicleProperties>("vehicle");
		vp.Engine = new EngineData { FuelConsumption = 40 };

		var turbo = Play.Add<UpgradeProperties>("turbo");
		turbo.Name = "Turbo";
		var eco = Play.Add<UpgradeProperties>("eco");
		eco.Name = "Eco";
		eco.DependsOn = turbo;
		eco.Engine = new EngineData { TorqueCurve = Play.Curve(1000, -100, 2000, -50), FuelConsumption = -4 };
		// The vehicle's FuelConsumption of 40 is the base for the percentage: this upgrade's -4
		// shows as -10%, and the turbo's +2 below shows as +5%. A DependsOn upgrade is named on
		// the third line.
		lcd.Set(eco, vp);
		Assert.Equal(new[] { "Eco", "-14 HP @2000RPM, -10% fuel consumption", "Requires 'Turbo'" },
			new[] { lcd.Property1.text, lcd.Property2.text, lcd.Property3.text });

		turbo.Engine = new EngineData { FuelConsumption = 2 };
		// A gear array of 8 entries is expected to read as 6 gears.
		turbo.Gearbox = new GearboxData { Gears = new float[8], FinalDrive = 3.5f };
		turbo.FuelTank = 100;
		lcd.Set(turbo, vp);
		Assert.Equal("+5% fuel consumption, 6 gears, 3.5 final drive, 0.7 shift time, +100L", lcd.Property2.text);
		// Turbo has no DependsOn, so the third line stays empty.
		Assert.Equal(string.Empty, lcd.Property3.text);

		lcd.Set(null, vp);
		Assert.Equal(string.Empty, lcd.Property1.text + lcd.Property2.text + lcd.Property3.text);
	}

	[Fact]
	public void VehicleLCDShowsFiguresGearsJobsAndMileage()
	{
		var lcd = Play.Add<LCDVehicle>("lcd");
		lcd.VehicleName = L(); lcd.EnginePower = L(); lcd.Property1 = L(); lcd.Property2 = L(); lcd.Property3 = L(); lcd.Mileage = L();
		var vp = Play.Add<VehicleProperties>("vehicle");
		vp.Name = "Hauler";
		vp.Engine = new EngineData { TorqueCurve = Play.Curve(1000, 800, 1500, 1000, 2000, 900) };
		vp.Gearbox = new GearboxData { Gears = new float[8] };
		vp.Jobs = 1;
		vp.Mileage = 1999;
		var drive = vp.gameObject.AddComponent<Drivetrain>();

		lcd.SetVehicle(vp, drive);
		// Mileage 1999 reads as 1 km, not 2, and one job takes the singular "job".
		Assert.Equal(new[] { "Hauler", "257HP @ 2000RPM", "1000Nm @ 1500RPM", "6 gears", "1 job", "1 km" },
			new[] { lcd.VehicleName.text, lcd.EnginePower.text, lcd.Property1.text, lcd.Property2.text, lcd.Property3.text, lcd.Mileage.text });

		var upgrade = Play.Add<UpgradeProperties>("upgrade");
		upgrade.ID = 7;
		upgrade.Engine = new EngineData { TorqueCurve = Play.Curve(1000, 100, 2000, 100) };
		upgrade.Gearbox = new GearboxData { Gears = new float[10] };
		vp.Upgrades = new[] { upgrade };
		vp.Jobs = 2;
		// The upgrade counts once item 7, its ID, is owned. Its flat +100 curve lifts the 1000Nm
		// peak at 1500RPM to 1100Nm, and its 10-entry gear array reads as 8 gears.
		LocalPlayer.Instance().AddItem(7);
		lcd.SetVehicle(vp, drive);
		Assert.Equal(new[] { "1100Nm @ 1500RPM", "8 gears", "2 jobs" }, new[] { lcd.Property1.text, lcd.Property2.text, lcd.Property3.text });

		// A null drivetrain is enough for the placeholders, even though vp is still passed.
		lcd.SetVehicle(vp, null);
		Assert.Equal(new[] { "-", "-hp", "", "-km" }, new[] { lcd.VehicleName.text, lcd.EnginePower.text, lcd.Property1.text, lcd.Mileage.text });
	}
}
