/*
 * Plays the cargo jobs through the world the test helpers build. The tests take a trailer or light
 * cargo at a cargo centre, drive while the route distance updates, deliver for a reward and an ad
 * bonus, ditch the load, cross to another map by ferry, and save and restore a hitched trailer
 * across a restart. Each click is followed by a fixed number of frames for the game to react.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
	public JobTests() => Play.Reset();

	private static VehicleInputManager Vim => Play.GM.VIM;

	/// <summary>
	/// Cargo without a cargo centre is skipped. The ending of the job name picks the company, as
	/// job names read "cargo from company".
	/// </summary>
	private static CargoBase[] CargoAt(string company) => Object.FindObjectsOfType<CargoBase>().Where(c => c.CargoCenter != null && c.Job.Name.EndsWith(company)).ToArray();

	/// <summary>
	/// Drives into the first trailer of Nordic Freight and takes its job to the destination.
	/// </summary>
	private static Trailer TakeJob(string destination)
	{
		// Puts the truck at the first trailer's position, heading 0, so the take button appears.
		// It then picks the destination and waits for the hitch.
		var trailer = (Trailer)CargoAt("Nordic Freight")[0];
		Play.PutAt(trailer.transform.position, 0);
		Play.Click("Trailer");
		Play.Frames(2);
		Play.Click(destination);
		Play.Frames(40);
		return trailer;
	}

	[Fact]
	public void CargoCentresOfferJobsAndShowTheirCargo()
	{
		Play.World();
		var nordic = CargoAt("Nordic Freight");
		// The jobs alternate between two cargo kinds. Each trailer carries its load as child index
		// 2 and shows its cargo kind as the livery material.
		Assert.Equal(new[] { "Timber from Nordic Freight", "Groceries from Nordic Freight", "Timber from Nordic Freight", "Groceries from Nordic Freight" }, nordic.Select(c => c.Job.Name));
		Assert.Equal("Timber(Clone)", ((Trailer)nordic[0]).Transf.GetChild(2).name);
		Assert.Equal(1, ((Trailer)nordic[0]).Transf.GetChild(2).GetComponent<Tag>().IntValue);
		Assert.Equal("Groceries livery", ((Trailer)nordic[1]).Renderer.sharedMaterials[0].name);
		Assert.All(CargoAt("City Parcel"), c => Assert.IsType<LightCargo>(c));
		Assert.Equal(3, CargoAt("City Parcel").Length);

		var cc = nordic[0].CargoCenter;
		// A new one-job list passed with false doesn't change the count: the centre still offers
		// four.
		cc.InitJobs(new List<Job> { new Job(new List<object> { 1, "x", 1, 1 }) }, false);
		Assert.Equal(4, CargoAt("Nordic Freight").Length);
	}

	/// <summary>
	/// Drives to the harbour as the player does and takes the trailer standing there to Nordic Freight.
	/// </summary>
	private static Trailer TakeJobAtTheHarbour()
	{
		Play.World();
		// Steps the player south one cell at a time with the place command, waiting frames for
		// each cell.
		Host.Run("place 0_-1");
		Play.Frames(10);
		Host.Run("place 0_-2");
		Play.Frames(30);
		var trailer = (Trailer)CargoAt("Harbour Logistics")[0];
		Assert.NotNull(GameObject.Find("TakeTrailer"));
		Play.Click("Trailer");
		Play.Frames(2);
		// The destination buttons list the other cargo centres; the pickup's own company is not
		// among them.
		Assert.Equal(new[] { "Nordic Freight", "City Parcel", "Andes Cargo" }, GameObject.Find("DestinationList").GetComponentsInChildren<UIButton>().Select(b => b.name));
		Play.Click("Nordic Freight");
		Play.Frames(40);
		return trailer;
	}

	/// <summary>
	/// Drives north for a while.
	/// </summary>
	private static void DriveNorth()
	{
		Input.SetAxis("Vertical", 1);
		Play.Frames(200);
		Input.SetAxis("Vertical", 0);
	}

	[Fact]
	public void TakingAJobHitchesTheTrailerAndRoutesToTheDestination()
	{
		var trailer = TakeJobAtTheHarbour();
		Assert.Same(trailer, Vim.Cargo);
		Assert.Equal(trailer.Anchor.position, Vim.GetChassis().TowConnection.position);
		Assert.False(trailer.Stand.enabled);
		// Right after the hitch the route reads 18 km from the harbour cell. One cell north it
		// reads 12 km, and the anchor must still sit on the tow connection.
		Assert.Equal(("0_-2", "18km", "Job received!\n'Timber from Harbour Logistics'"), (IWPlayer.Instance.Cell.GetKey(), Play.Text("RouteDistance"), Play.Text("NotificationText")));
		DriveNorth();
		Assert.Equal(("0_-1", "12km"), (IWPlayer.Instance.Cell.GetKey(), Play.Text("RouteDistance")));
		Assert.Equal(trailer.Anchor.position, Vim.GetChassis().TowConnection.position);
	}

	[Fact]
	public void LightTruckTakesOnlyLightCargo()
	{
		// The test's name has World(1) start with the light truck. That truck refuses trailers but
		// takes the parcels, which become its child.
		Play.World(1);
		Play.PutAt(CargoAt("Nordic Freight")[0].transform.position, 0);
		Play.Click("Trailer");
		Play.Frames(2);
		Assert.Equal("You need heavy truck to attach trailers!", Play.Text("NotificationText"));
		var parcels = CargoAt("City Parcel")[0];
		Play.PutAt(parcels.transform.position, 0);
		Play.Click("Trailer");
		Play.Frames(2);
		Play.Click("Harbour Logistics");
		Play.Frames(40);
		Assert.Same(parcels, Vim.Cargo);
		Assert.Same(Vim.transform, parcels.transform.parent);
	}

	[Fact]
	public void HeavyTruckPassesLightCargoBy()
	{
		Play.World();
		Play.PutAt(CargoAt("City Parcel")[0].transform.position, 0);
		// The heavy truck gets no take button at light cargo.
		Assert.Null(GameObject.Find("Trailer"));
	}

	[Fact]
	public void DeliveryAtTheDestinationPaysTheRewardAndTheBonusAfterAnAd()
	{
		Play.World();
		var trailer = TakeJob("Harbour Logistics");
		var nordic = IWManager.Instance.Cells["0_1"].cell.Assets[0] as IWCargoCenter;
		nordic.EnableParking();
		Play.Put("0_1", 0, 20, 0);
		Play.Click("Trailer");
		Play.Frames(40);
		Assert.Same(trailer, Vim.Cargo);

		// Three steps south along the route reach the destination cell, where the deliver button
		// shows.
		Play.Put("0_0", 0, 0, 180);
		Play.Put("0_-1", 0, 0, 180);
		Play.Put("0_-2", 0, -20, 180);
		Assert.NotNull(GameObject.Find("DeliverTrailer"));
		Play.Click("Trailer");
		Play.Frames(40);
		Assert.Null(Vim.Cargo);
		Assert.False(trailer.gameObject.activeSelf);
		// The bonus is a fifth of the reward: 260 of 1300.
		Assert.Equal(("$1300", "Deliver 10 jobs: 0 + 1", "View an ad for the bonus of $260"), (Play.Text("RewardLbl"), Play.Text("ChallengeLbl"), Play.Text("BonusLbl")));
		Play.Click("BonusBtn");
		Play.Frames(2);
		Assert.Equal("Bonus $260 paid!", Play.Text("BonusLbl"));
		Play.Click("RewardOk");
		// With reward and bonus paid the funds reach 6560, which implies 5000 before the delivery.
		// The job counts rise for both the truck and the player.
		Assert.Equal(("6560", 1, 1), (Play.Text("Funds"), Play.Data.GetVehicle(0).Jobs, LocalPlayer.Instance().Jobs));
	}

	[Fact]
	public void DitchingTheCargoDropsTheJobAndPoolsTheTrailer()
	{
		Play.World();
		var trailer = TakeJob("Harbour Logistics");
		Transform load = trailer.Transf.GetChild(2);
		Host.Run("key Escape");
		Play.Click("DitchCargo");
		Assert.Null(Vim.Cargo);
		Assert.False(trailer.gameObject.activeSelf || load.gameObject.activeSelf);
		Assert.Null(GameObject.Find("QuitConfirm"));
		Assert.Null(GameObject.Find("RouteDistance"));
		// Spawning a trailer again hands back the same pooled object, with its load still at child
		// 2.
		Assert.Same(trailer.gameObject, Play.GM.SpawnTrailer(trailer.Job ?? new Job(new List<object> { 1, "x", 1, 1 }), Vector3.zero, Vector3.zero, 0));
		Assert.Same(load.gameObject, trailer.Transf.GetChild(2).gameObject);
	}

	[Fact]
	public void InternationalJobCrossesByFerryAndIsDeliveredAbroad()
	{
		Play.World();
		var trailer = TakeJob("Andes Cargo");
		Assert.Equal("18km", Play.Text("RouteDistance"));
		Play.Put("0_0", 0, 0, 180);
		Play.Put("0_-1", 0, 0, 270);
		Play.Put("-1_-1", 20, 0, 270);
		// Paying the toll boards the ferry. Moving west past it loads the other map, where the
		// route reads 12 km and the trailer stays hitched.
		Play.Click("TollBtn");
		Play.Frames(40);
		Play.Click("TollPay");
		Play.Frames(3);
		Play.Put("-1_-1", -40, 0, 270);
		Play.Frames(40);
		Assert.Equal(("SouthAmerica.json", "12km"), (IWManager.Instance.MapName, Play.Text("RouteDistance")));
		Assert.Same(trailer, Vim.Cargo);
		Play.Put("-161_0", 0, 0, 0);
		Play.Put("-161_1", 0, 20, 0);
		Play.Click("Trailer");
		Play.Frames(40);
		Assert.Equal("$2500", Play.Text("RewardLbl"));
	}

	[Fact]
	public void TrailerJobIsSavedOnQuittingRestoredOnTheNextStartAndDeliveredThere()
	{
		TakeJobAtTheHarbour();
		DriveNorth();
		Host.Run("key Escape");
		Play.Click("QuitYes");
		Play.Frames(40);
		// Reloads the saved player and starts again; the two Next clicks pass the start screens
		// before the restored trailer is checked.
		Play.ReloadPlayer();
		Play.Start();
		Play.Click("Next");
		Play.Frames(20);
		Play.Click("Next");
		Play.Frames(60);
		var trailer = Vim.Cargo as Trailer;
		Assert.Equal(("Timber from Harbour Logistics", "0_1", 0, "Nordic Freight"), (trailer.Job.Name, trailer.Job.Destination, trailer.Job.Progress, trailer.Job.DestinationCompany));
		Assert.Equal(trailer.Anchor.position, Vim.GetChassis().TowConnection.position);
		// The restored trailer's joint must connect to the truck's rigidbody, not just stand near
		// it.
		Assert.Same(Vim.GetComponent<Rigidbody>(), trailer.Joint.connectedBody);
		Assert.Equal(("0_-1", "12km"), (IWPlayer.Instance.Cell.GetKey(), Play.Text("RouteDistance")));
		// Drives forward and then backs up into the delivery spot before clicking Trailer. Without
		// the ad bonus the funds end at 6300, again 5000 plus the reward.
		Input.SetAxis("Vertical", 1);
		Play.Frames(330);
		Input.SetAxis("Vertical", -1);
		Play.Frames(150);
		Input.SetAxis("Vertical", 0);
		Play.Click("Trailer");
		Play.Frames(40);
		Assert.Equal("$1300", Play.Text("RewardLbl"));
		Play.Click("RewardOk");
		Assert.Equal("6300", Play.Text("Funds"));
	}

	[Fact]
	public void SavedTrailerStateTakesOneDestinationOrAList()
	{
		Play.World();
		var state = new Dictionary<string, object> { { "pos", new List<object> { 1, 0, 1 } }, { "rot", new List<object> { 0, 0, 0 } }, { "job", new List<object> { 7, "Timber", 1, 1 } }, { "tidx", 0 }, { "dest", "0_-2" } };
		Vim.DeserializeState(new Dictionary<string, object> { { "trailer", state } });
		Assert.Equal(new[] { "0_-2" }, Vim.Cargo.Job.TargetDestination);
		Vim.DetachCargo();
		// A list destination reads as pickup port, delivery map and delivery destination, taken
		// from its first, second and fourth entries; the third entry isn't checked here.
		state["dest"] = new List<object> { "-1_-1", "SouthAmerica.json", "-160_0 IWEast", "-161_1" };
		Vim.DeserializeState(new Dictionary<string, object> { { "trailer", state } });
		Assert.Equal(("-1_-1", "SouthAmerica.json", "-161_1"), (Vim.Cargo.Job.PickupPort, Vim.Cargo.Job.DeliveryMap, Vim.Cargo.Job.DeliveryDestination));
	}
}
