/*
 * Checks the two follow cameras frame by frame. One is a smooth follower that trails a moving
 * target or backs up to a wall; the other is a top camera parented to a truck, whose offset and
 * zoom grow with the truck's speed.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
	public CameraTests() => Play.Reset();

	private static CameraSmoothFollow Follow(Transform target)
	{
		var cam = new GameObject("camera");
		cam.AddComponent<Camera>();
		var follow = cam.AddComponent<CameraSmoothFollow>();
		follow.Target = target;
		// The layer mask has only bit 8 set, so the collider that the wall test puts on layer 8 is
		// the one the camera avoids.
		follow.CollisionLayers = 1 << 8;
		return follow;
	}

	[Fact]
	public void SmoothFollowTrailsAMovingTarget()
	{
		var target = new GameObject("target").transform;
		var follow = Follow(target);
		// 120 frames at 0.4 units each carry the target 48 units along z, which is far enough for
		// the camera to settle behind it.
		for (int i = 0; i < 120; i++)
		{
			target.position += new Vector3(0, 0, 0.4f);
			Play.Frames(1);
		}
		Vector3 p = follow.transform.position;
		Assert.InRange(p.x, -0.1f, 0.1f);
		Assert.InRange(target.position.z - p.z, 9f, 10.5f);
		Assert.InRange(p.y, 4.5f, 5.1f);
		Assert.InRange(follow.transform.eulerAngles.x, 1f, 45f);
		Assert.Equal(45f, follow.GetComponent<Camera>().fieldOfView);
	}

	[Fact]
	public void SmoothFollowMovesInFrontOfAWallBehindTheTarget()
	{
		var target = new GameObject("target").transform;
		var follow = Follow(target);
		var wall = new GameObject("wall").AddComponent<BoxCollider>();
		wall.gameObject.layer = 8;
		wall.center = new Vector3(0, 2.5f, -5);
		wall.size = new Vector3(10, 10, 0.2f);
		Play.Frames(120);
		Assert.InRange(follow.transform.position.z, -5f, -4.5f);
	}

	[Fact]
	public void TopCameraZoomsOutAndMovesWithSpeed()
	{
		var drive = Play.Add<Drivetrain>("truck");
		// The drivetrain is disabled so its own update doesn't decay or clamp the speed the test
		// sets between frames.
		drive.enabled = false;
		var cam = new GameObject("top");
		cam.transform.parent = drive.transform;
		cam.transform.localPosition = new Vector3(0, 20, 0);
		cam.AddComponent<Camera>();
		var top = cam.AddComponent<CameraTopFollow>();
		top.MoveAmount = 5;
		top.ZoomAmount = 10;
		top.Reset();

		drive.velo = 20;
		Play.Frames(10);
		// From the base offset of (0, 20, 0), speed 20 expects 10 more height and 5 units forward;
		// speed 5 below expects 5 and 2.5.
		Assert.Equal(new Vector3(0, 30, 5), cam.transform.localPosition);
		drive.velo = 5;
		Play.Frames(10);
		Assert.Equal(new Vector3(0, 25, 2.5f), cam.transform.localPosition);
		Assert.Equal(60f, cam.GetComponent<Camera>().fieldOfView);
	}
}
