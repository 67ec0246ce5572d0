/*
 * Builds the prefab that holds the game's static data and makes copies of it for scenes. Build
 * registers the heavy chassis product with Store, then fills a GameDataProperties with two
 * vehicles, three cargos and two trailer types. Each vehicle's truck prefab is assembled by Truck,
 * whose chassis children come from Chassis. Cargo and trailers get prefabs of their own. Create
 * clones the finished prefab, while WorldScene hands the prefab itself to the game manager.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The "_GameData_" prefab: the vehicles with their prefabs, chassis, cameras and fuel tank; the cargo;
/// the trailers by type. Its in-app products go into the billing service's catalogue.
/// </summary>
public static class GameData
{
	/// <summary>
	/// Set by Build and unset until then, so Create and the world scene depend on Build having run
	/// first.
	/// </summary>
	public static GameObject Prefab;

	public static void Build()
	{
		// This product id is the same string the 8x4 chassis carries as its IAPId in Truck, which
		// links that chassis to this catalogue entry.
		Store.AddProduct("chassis.heavy", "Heavy 8x4 chassis, ready for any job");
		Prefab = Runtime.Prefab("_GameData_", d =>
		{
			var data = d.AddComponent<GameDataProperties>();
			// Vehicle IDs 0 and 1 match their array positions: the non-light truck comes first and
			// the van second.
			data.Vehicles = new[] { Vehicle(d, 0, "Hauler", Truck(false)), Vehicle(d, 1, "Van", Truck(true)) };
			// Only Timber rides on top, so only it gets a physical prefab; Groceries and Parcels
			// get a trailer material instead. Cargo IDs start at 1, unlike vehicle IDs.
			data.Cargo = new[] { Cargo(d, 1, "Timber", true), Cargo(d, 2, "Groceries", false), Cargo(d, 3, "Parcels", false) };
			// There is one entry per trailer type, each with a one-element prefab array.
			data.Trailers = new[]
			{
				new TrailerPrefabs { Type = TrailerType.eFlatbed, Prefabs = new[] { Trailer("Flatbed", TrailerType.eFlatbed) } },
				new TrailerPrefabs { Type = TrailerType.eBox, Prefabs = new[] { Trailer("Box trailer", TrailerType.eBox) } },
			};
		});
	}

	/// <summary>
	/// An instance of the prefab, named as the game looks for it.
	/// </summary>
	public static GameDataProperties Create()
	{
		// Unity names a clone after its source with "(Clone)" appended, so the next line renames
		// it back to the prefab's name.
		var go = (GameObject)Object.Instantiate(Prefab);
		go.name = "_GameData_";
		return go.GetComponent<GameDataProperties>();
	}

	private static VehicleProperties Vehicle(GameObject data, int id, string name, GameObject prefab)
	{
		// The vehicle entry is a child of the data object named after the vehicle; its truck
		// prefab is a separate object held only by reference.
		var vp = Host.Child<VehicleProperties>(data.transform, name);
		vp.ID = id;
		vp.Name = name;
		vp.Prefab = prefab;
		// Fuel 300 is the entry's own value, set apart from the tank capacity of 400 that Truck
		// gives the prefab's FuelTank.
		vp.Fuel = 300;
		// Curve reads rpm and torque in alternating order, so this gives three points: 1000 rpm at
		// 1800, 1400 at 2400 and 1900 at 2100.
		vp.Engine = new EngineData { Name = "D13", FuelConsumption = 32, TorqueCurve = Curve(1000, 1800, 1400, 2400, 1900, 2100) };
		// The twelve entries are a negative one, a zero, then ten positive ratios falling from 14
		// to 0.8. Every vehicle gets this same engine and gearbox data.
		vp.Gearbox = new GearboxData { Gears = new[] { -10f, 0f, 14f, 10f, 7f, 5f, 3.5f, 2.5f, 1.7f, 1.2f, 1f, 0.8f }, FinalDrive = 3.4f };
		return vp;
	}

	/// <summary>
	/// Cargo carried on top of a flatbed, or in a box trailer painted for it.
	/// </summary>
	private static CargoProperties Cargo(GameObject data, int id, string name, bool onTop)
	{
		var cp = Host.Child<CargoProperties>(data.transform, name);
		cp.ID = id;
		// A cargo gets either a prefab (on top, with a rigid body of mass 12000) or a trailer
		// material, never both; the other field is left unset.
		if (onTop)
			cp.Prefab = Runtime.Prefab(name, load =>
			{
				load.AddComponent<Tag>();
				load.AddComponent<Rigidbody>().mass = 12000;
			});
		else
			cp.TrailerMaterial = new Material(name + " livery");
		return cp;
	}

	private static GameObject Trailer(string name, TrailerType type)
	{
		return Runtime.Prefab(name, t =>
		{
			// The trailer body has mass 6000 and a trigger box 6 wide, 6 high and 16 long.
			t.AddComponent<Rigidbody>().mass = 6000;
			var zone = t.AddComponent<BoxCollider>();
			zone.isTrigger = true;
			zone.size = new Vector3(6, 6, 16);
			var trailer = t.AddComponent<Trailer>();
			trailer.Type = type;
			trailer.Transf = t.transform;
			// The joint is added unconfigured. The Trailer component gets the references it needs:
			// its own transform, the joint, an anchor child and a stand.
			trailer.Joint = t.AddComponent<ConfigurableJoint>();
			trailer.Anchor = Host.Child(t.transform, "Anchor").transform;
			// The anchor sits 6 units forward at height 1.2, the same height as the truck's tow
			// point and each chassis's tow connection, both at (0, 1.2, -2).
			trailer.Anchor.localPosition = new Vector3(0, 1.2f, 6);
			trailer.Stand = Host.Child<Tag>(t.transform, "Stand");
			trailer.Renderer = t.AddComponent<Renderer>();
			trailer.Renderer.sharedMaterials = new[] { new Material("trailer paint") };
		});
	}

	/// <summary>
	/// Light cargo that a light truck loads, the host's LightCargoPrefab.
	/// </summary>
	public static GameObject LightCargo()
	{
		return Runtime.Prefab("Parcels", c =>
		{
			// Unlike the on-top cargo prefab, light cargo has a trigger collider and no rigid
			// body.
			c.AddComponent<BoxCollider>().isTrigger = true;
			var cargo = c.AddComponent<LightCargo>();
			cargo.CargoRenderer = c.AddComponent<Renderer>();
			cargo.CargoRenderer.sharedMaterials = new[] { new Material("parcel box") };
		});
	}

	private static TorqueCurveData[] Curve(params int[] rpmTorque)
	{
		// Values are read in rpm/torque pairs; integer division drops a trailing unpaired value,
		// so seven arguments still give three points.
		var curve = new TorqueCurveData[rpmTorque.Length / 2];
		for (int i = 0; i < curve.Length; i++)
			curve[i] = new TorqueCurveData { rpm = rpmTorque[2 * i], torque = rpmTorque[2 * i + 1] };
		return curve;
	}

	/// <summary>
	/// A heavy truck with four chassis: 4x2, 6x2 with a liftable axle, 6x4 after three jobs, and an 8x4
	/// sold only in the app store; or a light truck with one. Cameras: driver, chase, top. The heavy truck
	/// carries the drag-race timer.
	/// </summary>
	private static GameObject Truck(bool light)
	{
		return Runtime.Prefab(light ? "Van" : "Hauler", t =>
		{
			// The mass is 3000 for the light truck and 8000 for the heavy one.
			t.AddComponent<Rigidbody>().mass = light ? 3000 : 8000;
			var body = t.AddComponent<BoxCollider>();
			body.center = new Vector3(0, 1.5f, 0);
			body.size = new Vector3(2.5f, 3, 7);
			var tank = t.AddComponent<FuelTank>();
			// The chained assignment starts the tank full, with capacity and current fuel both
			// 400; the drivetrain gets this single tank.
			tank.tankCapacity = tank.currentFuel = 400;
			var drive = t.AddComponent<Drivetrain>();
			drive.fuelTanks = new[] { tank };
			var axles = t.AddComponent<Axles>();
			axles.frontAxle = new Axle { leftWheel = Host.Child<Wheel>(t.transform, "Wheel FL"), rightWheel = Host.Child<Wheel>(t.transform, "Wheel FR"), maxSteeringAngle = 35 };
			t.AddComponent<CarDynamics>();
			t.AddComponent<SoundController>();
			// Both branches yield a VehicleInputManager whose shared fields are set below; only
			// the heavy branch's CTSVehicle is cast back, for the tow point.
			VehicleInputManager vim = light ? t.AddComponent<LightTruck>() : t.AddComponent<CTSVehicle>();
			// The light truck gets one chassis. The heavy truck gets four, whose IDs 0 to 3 match
			// their positions and drive the axle rules in Chassis. The 8x4 has price -1 and the
			// product id registered in Build.
			vim.Chassis = light ? new[] { Chassis(t, 0, "Van", 0, 0, null, false) } : new[]
			{
				Chassis(t, 0, "4x2", 0, 0, null, false),
				Chassis(t, 1, "6x2 Lift", 2500, 0, null, true),
				Chassis(t, 2, "6x4", 9000, 3, null, false),
				Chassis(t, 3, "8x4 Heavy", -1, 0, "chassis.heavy", false),
			};
			if (!light)
			{
				// Dragrace and the tow point exist only on the heavy truck; the tow point sits 2
				// units behind the origin at height 1.2.
				t.AddComponent<Dragrace>();
				((CTSVehicle)vim).TrailerTowPoint = Host.Child(t.transform, "TowPoint").transform;
				((CTSVehicle)vim).TrailerTowPoint.localPosition = new Vector3(0, 1.2f, -2);
			}
			vim.ExteriorObjects = new[] { Host.Child(t.transform, "Beacon") };
			var driver = Host.Child<Camera>(t.transform, "DriverCam");
			driver.gameObject.AddComponent<CameraSettings>();
			driver.transform.localPosition = new Vector3(-0.5f, 2.5f, 2.5f);
			var chase = Host.Child<Camera>(t.transform, "ChaseCam");
			chase.gameObject.AddComponent<CameraSmoothFollow>().Target = t.transform;
			var top = Host.Child<Camera>(t.transform, "TopCam");
			top.transform.localPosition = new Vector3(0, 40, 0);
			top.gameObject.AddComponent<CameraTopFollow>().ZoomAmount = 20;
			// AdjustSeatUI moves Cameras[0], so the driver camera must stay first in this array.
			vim.Cameras = new[] { driver.gameObject, chase.gameObject, top.gameObject };
			// All three cameras start disabled, so Host.Show lists none of them until one is
			// enabled.
			driver.enabled = chase.enabled = top.enabled = false;
			vim.Headlights = Host.Child(t.transform, "Headlights");
			vim.HighBeam = Host.Child(t.transform, "HighBeam");
			vim.IndicatorLeft = Host.Child(t.transform, "IndicatorLeft");
			vim.IndicatorRight = Host.Child(t.transform, "IndicatorRight");
			vim.RainDrops = Host.Child(t.transform, "RainDrops");
			// The lights, indicators and rain start inactive; Host.Show walks the same five
			// objects and reports the active ones.
			foreach (var part in new[] { vim.Headlights, vim.HighBeam, vim.IndicatorLeft, vim.IndicatorRight, vim.RainDrops })
				part.SetActive(false);
			vim.Horn = Host.Child<AudioSource>(t.transform, "Horn");
		});
	}

	private static ChassisProperties Chassis(GameObject truck, int id, string name, int price, int unlock, string iap, bool liftable)
	{
		// Each chassis is a child of the truck and is built inactive, so none shows until one is
		// switched on.
		var c = Host.Child<ChassisProperties>(truck.transform, "Chassis " + name);
		c.gameObject.SetActive(false);
		c.ID = id;
		c.Name = name;
		c.Price = price;
		c.UnlockValue = unlock;
		c.IAPId = iap;
		c.TowConnection = Host.Child(c.transform, "Tow").transform;
		c.TowConnection.localPosition = new Vector3(0, 1.2f, -2);
		// ID 0 gets one axle and any other ID gets two. Traced: ID 1 (6x2 Lift) has a powered axle
		// 0 and an unpowered liftable axle 1; ID 2 has both axles powered; ID 3 has both powered
		// and steers axle 1 by 20. No chassis has axle 0 liftable or steered.
		c.Axles = new ChassisAxleData[id == 0 ? 1 : 2];
		for (int i = 0; i < c.Axles.Length; i++)
			c.Axles[i] = new ChassisAxleData
			{
				LeftWheel = Host.Child<Wheel>(c.transform, "Wheel L" + i),
				RightWheel = Host.Child<Wheel>(c.transform, "Wheel R" + i),
				Powered = i == 0 || id >= 2,
				Liftable = i > 0 && liftable,
				SteeringAngle = i > 0 && id == 3 ? 20 : 0,
			};
		return c;
	}
}
