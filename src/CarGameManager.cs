using UnityEngine;

public class CarGameManager : GameManager
{
	public Light	DirectionalLight;
	public Camera	MainCamera;

	protected GameObject	_localVehicle;
	public GameObject LocalVehicle
	{
		get { return _localVehicle; }
	}

	public int	LocalTestVehicle = -1;

	#region Construct/Destruct

	protected override void Awake()
	{
		base.Awake();
	}

	#endregion
	#region Virtual functions

	protected virtual Transform GetSpawnPoint( int vehicleid)
	{
		return null;
	}
	#endregion
	#region Local player
	/// <summary>
	/// Does nothing if a vehicle already exists; any failure, such as a null spawn point, is
	/// logged and swallowed.
	/// </summary>
	protected virtual void SpawnLocalVehicle( int vehicleID)
	{
		try
		{
			if(_localVehicle != null)
				return;

			Transform spawnpoint = GetSpawnPoint(vehicleID);
			//WORKAROUND - temporarly move off the floor so we can position it a little better
			Vector3   tempPos = spawnpoint.position;

			RaycastHit  hit;
			// Drops the spawn point onto layer 12 within 10 units below, then lifts it 0.8 units;
			// the original position is restored after spawning.
			if(Physics.Raycast(tempPos, Vector3.down, out hit, 10f, 1<<12))
			{
				spawnpoint.position = hit.point;
				spawnpoint.Translate(0.8f*Vector3.up);
			}		

			_localVehicle = (GameObject)GameObject.Instantiate(GameData.GetVehicle(vehicleID).Prefab, spawnpoint.position, spawnpoint.rotation);
			_localVehicle.SetActive(true);

			spawnpoint.position = tempPos;

			//If the generated object has children objects, we need to remove them and use the parent
			ExtractChildObjects ecs = _localVehicle.GetComponent<ExtractChildObjects>();
			if(ecs != null)
			{
				// When the prefab has an ExtractChildObjects, its MainObject becomes the local
				// vehicle and the listed objects are unparented before the wrapper is destroyed.
				_localVehicle = ecs.MainObject;

				foreach(GameObject go in ecs.Objects)
				{
					go.transform.parent = null;
				}

				DestroyImmediate(ecs.gameObject);
			}
		}
		catch(System.Exception e)
		{
			Debug.Log(e);
		}
	}

	public virtual TrafficWaypoint GetPlayerVehicleWaypoint()
	{
		return null;
	}

	private bool PossibleCollision(Vector3 pos)
	{
		return false;
	}

	#endregion
	#region MonoBehaviour functions

	protected override void Start()
	{
		base.Start();

		DirectionalLight.shadows = _local.IsShadows() ? LightShadows.Soft : LightShadows.None;

	}
	#endregion
	protected override void Update()
	{
		base.Update();
	}

	#region Character functions	
	public override void EnableCharacter(bool enable, bool input)
	{	
	}
	#endregion
	public override void OnAutoLowQuality ()
	{
		base.OnAutoLowQuality ();

		// Low quality shortens the far clip to 150 by default and reapplies the shadow setting.
		MainCamera.farClipPlane = GetLowQualityCameraFarClip();
		DirectionalLight.shadows = _local.IsShadows() ? LightShadows.Soft : LightShadows.None;
	}

	protected virtual float GetLowQualityCameraFarClip()
	{
			return 150;
	}
}
