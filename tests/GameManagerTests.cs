/*
 * Drives a game manager subclass whose spawn point the test sets. It spawns a vehicle from a
 * prefab built in code, steps frames at chosen frame times to watch the quality drop, and calls
 * the static bit and transform helpers.
 */
using UnityEngine;
using Xunit;

public class GameManagerTests
{
	public GameManagerTests() => Play.Reset();

	/// <summary>
	/// Exposes the protected spawn call and replaces the spawn point lookup so each test can place
	/// the spawn point itself.
	/// </summary>
	private class TestGameManager : CarGameManager
	{
		public Transform SpawnPoint;
		protected override Transform GetSpawnPoint(int vehicleid) => SpawnPoint;
		public void Spawn(int id) => SpawnLocalVehicle(id);
	}

	private static TestGameManager Manager()
	{
		// The vehicle prefab is an inactive wrapper holding the truck and a trailer; after
		// spawning, the wrapper clone is gone and both children stand at the root.
		var truck = Runtime.Prefab("wrapper", w =>
		{
			var ecs = w.AddComponent<ExtractChildObjects>();
			ecs.MainObject = new GameObject("truck");
			var trailer = new GameObject("trailer");
			ecs.MainObject.transform.parent = trailer.transform.parent = w.transform;
			ecs.Objects = new[] { ecs.MainObject, trailer };
			w.SetActive(false);
		});
		var data = Runtime.Prefab("data", d =>
		{
			var vp = new GameObject("vehicle").AddComponent<VehicleProperties>();
			vp.ID = 3;
			vp.Prefab = truck;
			vp.transform.parent = d.transform;
			d.AddComponent<GameDataProperties>().Vehicles = new[] { vp };
		});
		var go = new GameObject("gm");
		go.AddComponent<PerformanceStats>();
		var gm = go.AddComponent<TestGameManager>();
		gm.GameDataPrefab = data;
		gm.MainCamera = Play.Add<Camera>("camera");
		gm.DirectionalLight = Play.Add<Light>("light");
		return gm;
	}

	[Fact]
	public void SpawnedVehicleStandsOnTheGroundWithItsChildObjectsExtracted()
	{
		var gm = Manager();
		var ground = Play.Add<BoxCollider>("ground");
		ground.gameObject.layer = 12;
		ground.center = new Vector3(0, -0.5f, 0);
		ground.size = new Vector3(100, 1, 100);
		gm.SpawnPoint = new GameObject("spawn").transform;
		gm.SpawnPoint.position = new Vector3(5, 5, 5);
		gm.SpawnPoint.rotation = Quaternion.Euler(0, 90, 0);
		Play.Frames(1);

		gm.Spawn(3);
		Assert.Equal("truck", gm.LocalVehicle.name);
		Assert.Null(gm.LocalVehicle.transform.parent);
		// The ground's top face is at y = 0. The truck is expected 0.8 above it, at the spawn
		// point's x and z, while the spawn point itself keeps its position.
		Assert.Equal(new Vector3(5, 0.8f, 5), gm.LocalVehicle.transform.position);
		Assert.Equal(90f, gm.LocalVehicle.transform.eulerAngles.y, 3);
		Assert.Equal(new Vector3(5, 5, 5), gm.SpawnPoint.position);
		Assert.Null(GameObject.Find("wrapper(Clone)"));
		Assert.Null(GameObject.Find("trailer").transform.parent);
		Assert.Equal(LightShadows.Soft, gm.DirectionalLight.shadows);
	}

	[Fact]
	public void QualityDropsOnceAfterThreeSecondsUnderTwentyFps()
	{
		var gm = Manager();
		// Twenty frames of 0.1 s make 2 s under 20 fps. The single 30 fps frame between the two
		// slow stretches restarts the count, so 25 more slow frames (2.5 s) still leave quality
		// high.
		Runtime.FrameTime = 0.1f;
		Play.Frames(20);
		Runtime.FrameTime = 1f / 30f;
		Play.Frames(1);
		Runtime.FrameTime = 0.1f;
		Play.Frames(25);
		Assert.Equal(Quality.eHigh, LocalPlayer.Instance().GameQuality);
		Assert.Equal(1000f, gm.MainCamera.farClipPlane);

		// Ten more slow frames push the stretch past 3 s, and the quality, quality level, far clip
		// and shadows all drop.
		Play.Frames(10);
		Assert.Equal(Quality.eLow, LocalPlayer.Instance().GameQuality);
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Equal(150f, gm.MainCamera.farClipPlane);
		Assert.Equal(LightShadows.None, gm.DirectionalLight.shadows);

		LocalPlayer.Instance().GameQuality = Quality.eHigh;
		gm.MainCamera.farClipPlane = 1000;
		// Quality is put back by hand, and fifty more slow frames don't lower the far clip again,
		// so the drop happens once.
		Play.Frames(50);
		Assert.Equal(1000f, gm.MainCamera.farClipPlane);
	}

	[Fact]
	public void StaticHelpersRotateBitsAndSearchTransforms()
	{
		// Rotating 0x80000001 left by one moves the top bit round to bit 0 and bit 0 up to bit 1,
		// giving 3; rotating 3 right by one undoes it.
		Assert.Equal(3u, GameManager.RotateLeft(0x80000001, 1));
		Assert.Equal(0x80000001, GameManager.RotateRight(3, 1));
		var root = new GameObject("root").transform;
		var mid = new GameObject("mid").transform;
		var leaf = new GameObject("leaf").transform;
		mid.parent = root;
		leaf.parent = mid;
		Assert.Same(leaf, GameManager.FindChildTransform("leaf", root));
		// The search covers only descendants, so the root's own name isn't found.
		// IsParentTransform counts a transform as its own parent.
		Assert.Null(GameManager.FindChildTransform("root", root));
		Assert.Same(root, GameManager.GetRootTransform(leaf));
		Assert.True(GameManager.IsParentTransform(leaf, root) && GameManager.IsParentTransform(leaf, leaf));
		Assert.False(GameManager.IsParentTransform(root, leaf));
	}
}
