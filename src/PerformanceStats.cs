using UnityEngine;

/// <summary>
/// Measures the frame rate each frame and shows it in StatsLabel when ShowStats is on.
/// </summary>
public class PerformanceStats : MonoBehaviour
{
	public float FPS;
	public bool ShowStats;
	public UILabel StatsLabel;

	private float _lastFrame;

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		if (_lastFrame > 0 && now > _lastFrame)
			FPS = 1f / (now - _lastFrame);
		_lastFrame = now;

		if (ShowStats && StatsLabel != null)
			StatsLabel.text = Mathf.RoundToInt(FPS) + " FPS";
	}
}
