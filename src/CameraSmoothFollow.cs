/*
 * Each LateUpdate places the camera behind Target at a damped height and yaw, the yaw following
 * the target's smoothed horizontal velocity or, with FollowVelocity off, its heading. A touch drag
 * begun mid-screen sets an orbit yaw that holds while touching, for 1.5 seconds after, or always
 * when AutoRotateBack is off or a lock applies. A raycast toward the ideal camera spot pulls the
 * wanted distance and height in to any non-trigger hit, and Reset snaps everything into place by
 * running LateUpdate once with huge damping.
 */
using UnityEngine;

/*
 * Smooth follow script with auto return rotation when orbiting has finished
 */
 
public class CameraSmoothFollow : MonoBehaviour
{
	#region Public variables

	public Transform Target;
	public float Distance = 10f;
	public float Height = 5f;
	public float TargetHeightRatio = 0.5f;
	public float HeightDamping = 2f;
	public float RotationDamping = 3f;
	public bool  FollowVelocity = true;
	public float VelocityDamping = 5f;
	public bool Orbit = true;
	public LayerMask CollisionLayers;
	public bool  AutoRotateBack = true;
	public float FOV = 45;

	#endregion
	
	#region Private variables
	
	private float _wantedRotationAngle;
	private float _dist;
	private float _wantedDistance;
	private float _wantedHeight;
	private float _mouseX;
	private float _mouseY;
	private float _orbitTime;
	private Transform _transf;
	private bool _orbitActive;
	/// <summary>
	/// -1 means no finger owns the orbit; only one finger drives it at a time.
	/// </summary>
	private int _orbitFingerId = -1;
	private Vector2 _lastTouchPos;
	private Vector3 _lastPos = Vector3.zero;
	private Vector3 _currentVelocity = Vector3.zero;
	/// <summary>
	/// Replaced in Start by the central touch zone's width, e.g. 600 for a 1000-pixel screen, so a
	/// drag across it turns 180 degrees.
	/// </summary>
	private float _sensitivity = 768;
	private bool _lockWhenOrbited;
	private bool _orbited;
	#endregion

	#region Properties
	
	/// <summary>
	/// Write-only; setting it clears the orbited flag, so a lock only holds once a new orbit touch
	/// begins.
	/// </summary>
	public bool LockWhenOrbited
	{
		set
		{
			_orbited = false;
			_lockWhenOrbited = value;
		}
	}
	
	#endregion

	#region MonoBehaviour functions
	
	// Use this for initialization
	void Start ()
	{
		// Caches transform
		_transf = transform;
		_sensitivity = Screen.width/5*4 - Screen.width/5;
	}

	#endregion

	#region Public functions
	
	public void Reset ()
	{
		if(!Target)
			return;
		
		_lastPos = Target.position;
		_wantedRotationAngle = Target.eulerAngles.y;
		_currentVelocity = Target.forward*2.0f;
		_dist = Distance;
		_wantedHeight = Target.position.y + Height;
		_wantedDistance = Distance;
		
		//move the camera first to the new position
		float heightDamping = HeightDamping;
		float rotationDamping = RotationDamping;
		float velocityDamping = VelocityDamping;

		// Lerp and LerpAngle clamp their factor to 1, so 1000 times any frame time of a
		// millisecond or more makes this pass jump straight to the wanted pose.
		HeightDamping = 1000;
		RotationDamping = 1000;
		VelocityDamping = 1000;

		LateUpdate();

		HeightDamping = heightDamping;
		RotationDamping = rotationDamping;
		VelocityDamping = velocityDamping;
	}

	#endregion

	#region Private functions
	
	// Update is called once per frame
	void LateUpdate ()
	{
		// Early out if we don't have a target
		if(!Target)
			return;

		if(Time.deltaTime == 0)
			return;
		
		Vector3 velocity = (Target.position - _lastPos) / Time.deltaTime;
		velocity.y = 0;
		// Squared-speed threshold of 0.7, about 0.84 units per second; below it the heading is
		// kept, so a stopped target does not swing the camera.
		if(velocity.sqrMagnitude > 0.7f)
		{
			_currentVelocity = Vector3.Lerp (_currentVelocity, velocity, VelocityDamping * Time.deltaTime);
		
			// Calculate the current rotation angles
			_wantedRotationAngle = Mathf.Atan2(_currentVelocity.x, _currentVelocity.z)*Mathf.Rad2Deg;
		}

		_lastPos = Target.position;
		
		if(!FollowVelocity)
			_wantedRotationAngle = Target.eulerAngles.y;

		// Distance moves at a fixed 3 × HeightDamping units per second, 6 with the default 2, so a
		// collision pull-in eases rather than snaps.
		_dist = Mathf.MoveTowards (_dist, _wantedDistance, Time.deltaTime*HeightDamping*3);
		
		var currentRotationAngle = _transf.eulerAngles.y;
		var currentHeight = _transf.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, _wantedRotationAngle, RotationDamping * Time.deltaTime);

		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, _wantedHeight, HeightDamping * Time.deltaTime);

		// Convert the angle into a rotation
		var currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		Vector3 wantedPos = Target.position;
		Quaternion cameraRotation = currentRotation;

		if(Orbit)
		{
			if(Input.touchCount > 0)
			{
				foreach(Touch touch in Input.touches)
		        {
		            // Orbit starts only for a touch beginning between 20% and 80% of the width and
		            // 40% and 80% of the height, while no finger owns it.
		            if(touch.phase == TouchPhase.Began)
		            {
		                //Touched the middle of the screen
		                if(touch.position.x > Screen.width/5 && touch.position.x < Screen.width/5*4 && touch.position.y > Mathf.RoundToInt(Screen.height*0.4f) && touch.position.y < Screen.height/5*4 && _orbitFingerId == -1)
		                {
	                        _mouseX = _transf.eulerAngles.y;
							_mouseY = _transf.eulerAngles.x;
							_orbitActive = true;
							_orbitFingerId = touch.fingerId;
							_orbitTime = Time.time;
							_lastTouchPos = touch.position;
							_orbited = true;
		                    break;
		                }
		            }
		            else if(touch.phase == TouchPhase.Moved)
		            {
		            	if(touch.fingerId == _orbitFingerId)
		            	{
							_orbitTime = Time.time;
							// Example: a 60-pixel drag with sensitivity 600 adds 18 degrees.
							var angle = ((touch.position.x - _lastTouchPos.x) * 180) / _sensitivity;
							_lastTouchPos = touch.position;
							_mouseX += angle;
		            	}
		            }
		            else if(touch.phase == TouchPhase.Ended && touch.fingerId == _orbitFingerId)
		            {
						_orbitActive = false;
						_orbitFingerId = -1;
		            }
		        }
			}

			if(_orbitActive || Time.time - _orbitTime < 1.5f || !AutoRotateBack || (_lockWhenOrbited && _orbited))
			{
				// Eases from the camera's current yaw toward the orbit yaw at rate 4 per second;
				// height still uses the damped follow height.
				currentRotationAngle = _transf.eulerAngles.y;
		
				// Damp the rotation around the y-axis
				currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, _mouseX, Time.deltaTime * 4);

				cameraRotation = Quaternion.Euler (0, currentRotationAngle, 0);
			}
			else
				_mouseX = 0;
		}

		Vector3 probePos = wantedPos;
		// The probe uses full Distance and undamped height, so collision is tested at the ideal
		// spot and the camera moves back out once the hit clears.
		probePos -= cameraRotation * Vector3.forward * Distance;
		wantedPos -= cameraRotation * Vector3.forward *_dist;

		probePos.y = Target.position.y + Height;

		wantedPos.y = currentHeight;
		
		RaycastHit hit;
		Vector3 direction = probePos - Target.position;
		if (Physics.Raycast(Target.position, direction, out hit, direction.magnitude, CollisionLayers))
		{
			// A trigger hit leaves the wanted distance and height from the previous frame
			// unchanged.
			if(!hit.collider.isTrigger)
			{
				Debug.DrawLine (Target.position, hit.point, Color.red);
				
				_wantedHeight = hit.point.y;
				float rise = hit.point.y - Target.position.y;
				// Horizontal part of the hit distance: a hit 5 units away and 3 units higher gives
				// 4.
				_wantedDistance = Mathf.Sqrt(hit.distance*hit.distance-rise*rise);
			}
		}
		else
		{
			//in case we don't collide anything
			_wantedDistance = Distance;
			_wantedHeight = Target.position.y + Height;
		}
		
		var lookP = Target.position + Vector3.up * Height*TargetHeightRatio;
		// When the camera sits below the look point it aims 0.2 units below itself instead, so it
		// never tilts upward.
		if(wantedPos.y < lookP.y)
			lookP.y = wantedPos.y - 0.2f;

		// Set the position of the camera
		_transf.position = wantedPos;
		
		// Always look at the target
		_transf.LookAt (lookP);
	}

	void OnEnable()
	{
		GetComponent<Camera>().fieldOfView = FOV;
	}

	#endregion
}
