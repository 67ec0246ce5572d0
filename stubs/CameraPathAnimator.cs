// Stand-in for Camera Path Animator: PlayForward moves the animated object along the path's points
// over animationDuration seconds.
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
	public float animationDuration = 1f;
	public Transform animationObject;
	public Vector3[] points = new Vector3[0];
	private float _time = -1f;

	public void PlayForward() => _time = 0f;

	private void Update()
	{
		if (_time < 0f || points.Length == 0) return;
		_time += Time.deltaTime;
		float f = Mathf.Clamp01(_time / animationDuration) * (points.Length - 1);
		int i = Mathf.FloorToInt(Mathf.Min(f, points.Length - 1.001f));
		animationObject.position = points.Length == 1 ? points[0] : Vector3.Lerp(points[i], points[i + 1], f - i);
		if (_time >= animationDuration) _time = -1f;
	}
}
