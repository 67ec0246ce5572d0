/*
 * Once Reset finds a parent Drivetrain, each LateUpdate shifts the camera's starting local
 * position along y and z in proportion to speed averaged over the last ten frames.
 */
using UnityEngine;

public class CameraTopFollow : MonoBehaviour {

	public float	MoveAmount;
	public float	ZoomAmount;

	public float	MaxSpeed=10;
	public float	FOV=60;

	private Transform	_target;
	private Drivetrain	_drivetrain;

	private Vector3		_pos;
	private Transform	_transf;

	private int		_idx;
	private float[]	_smooth = new float[10];

	void Awake()
	{
		_transf = transform;
	}

	public void Reset()
	{
		_drivetrain = GetComponentInParent<Drivetrain>();
		if(_drivetrain != null)
		{
			_target = _drivetrain.transform;
			_pos = _transf.localPosition;
		}

		GetComponent<Camera>().fieldOfView = FOV;
	}

	void LateUpdate()
	{
		if(_drivetrain != null)
		{
			_idx = (++_idx)%_smooth.Length;
			// Lerp clamps velo/MaxSpeed to 0–1, so speeds at or above MaxSpeed give the full
			// offset.
			_smooth[_idx] = Mathf.Lerp(0, 1, _drivetrain.velo/MaxSpeed);
			float s = 0;
			foreach(float v in _smooth)
				s += v;
			s /= _smooth.Length;

			Vector3 p = _pos;
			p.y += ZoomAmount * s;
			p.z += MoveAmount * s;
			_transf.localPosition = p;
		}
	}
}
