using UnityEngine;

/// <summary>
/// The map overlay, shown or hidden.
/// </summary>
public class IWMinimap : MonoBehaviour
{
	public GameObject Map;

	private static IWMinimap _instance;

	public static IWMinimap Instance { get { return _instance; } }

	void Awake()
	{
		_instance = this;
	}

	public void Show(bool show)
	{
		Map.SetActive(show);
	}

	public bool IsVisible()
	{
		return Map.activeSelf;
	}
}
