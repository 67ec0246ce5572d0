/*
 * Scene-wide singleton. Awake registers it and caches the local player, Start fetches
 * PerformanceStats, and Update drops the game to low quality after a sustained low frame rate.
 * GameData lazily finds or creates the shared data object. Static helpers rotate 32-bit values,
 * search child transforms recursively and walk parent chains.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {


	public GameObject	GameDataPrefab;

	private PerformanceStats			_stats;
	protected GameObject				_localPlayer;
	protected int						_lastReceiveTime;
	protected string					_onscreenText;
	protected vp_Timer					_onscreenTextTimer;
	protected LocalPlayer				_local;
	private GameDataProperties			_gamedata;

	/// <summary>
	/// Set in Awake; Instance returns null before any Awake, and the last Awake wins.
	/// </summary>
	private static GameManager			_instance;

	protected GamepadPlayerInput		_gamepadInput;

	protected bool						_autoLowQuality;
	protected float						_lowPerfStartTime;

	public static GameManager Instance()
	{
		return _instance;
	}

	public bool IsGamepad()
	{
		return _gamepadInput != null;
	}

	#region Properties
	public PerformanceStats PerfStats {
		get {
			return _stats;
		}
	}
	public GameObject LocalPlayer {
		get {
			return _localPlayer;
		}
	}
	public LocalPlayer Local {
		get {
			return _local;
		}
	}

	public GameDataProperties GameData {
		get {
			if(_gamedata == null) {
				// Find if it exists
				GameObject data = GameObject.Find("_GameData_");
				if(data == null) {
					// If nothing named "_GameData_" is found, the prefab is instantiated and
					// renamed so later lookups find it; the component is cached afterwards.
					data = (GameObject)GameObject.Instantiate(GameDataPrefab);
					data.name = "_GameData_";
				}
				_gamedata = data.GetComponent<GameDataProperties>();
			}
			return _gamedata;
		}
	}
	#endregion

	#region Messaging_System

	protected virtual void Awake()
	{
		_local = global::LocalPlayer.Instance();
		_instance = this;
		Application.runInBackground = false;
	}
    #endregion

	public static uint RotateLeft(uint value, int count)
	{
		// Intended for counts 1 to 31, e.g. RotateLeft(0x80000001, 1) = 0x00000003; with count 0,
		// C# masks the 32 shift to 0 and value comes back unchanged.
		return (value << count) | (value >> (32 - count));
	}
	
	public static uint RotateRight(uint value, int count)
	{
		return (value >> count) | (value << (32 - count));
	}

	void OnDestroy()
	{
		if(_onscreenTextTimer)
		{
			_onscreenTextTimer.Cancel();
			_onscreenTextTimer = null;
		}
	}
	
	protected virtual void Start()
	{
		_stats = GetComponent<PerformanceStats>();	
	}
	
	
	protected virtual void Update()
	{
		// The switch happens at most once: FPS must stay between 0 and 20 for over 3 seconds, and
		// any better frame resets _lowPerfStartTime to 0, meaning not timing.
		if(!_autoLowQuality) {
			if(_local.GameQuality != Quality.eLow) {
				if(PerfStats.FPS > 0 && PerfStats.FPS < 20f) {
					if(_lowPerfStartTime > 0) {
						if(Time.time - _lowPerfStartTime > 3f) {
							_autoLowQuality = true;
							OnAutoLowQuality();
						}
					}
					else
					{
						_lowPerfStartTime = Time.time;
					}
				}
				else
				{
					_lowPerfStartTime = 0;
				}
			}
		}
	}

	public virtual void OnAutoLowQuality()
	{
		// Stores low quality for the player, then applies Unity quality level 0 with expensive
		// changes applied.
		_local.GameQuality = Quality.eLow;
		// Control in unity
		QualitySettings.SetQualityLevel(0, true);
	}

	public GameObject GetLocalSpawnPoint()
	{
		return null;
	}
	
	void OnApplicationQuit()
	{
	}

	public static Transform FindChildTransform(string name, Transform parent)
	{
		// Depth-first: each child is compared before its subtree is searched, and the first match
		// is returned, or null if none.
		for(int ix = 0; ix < parent.childCount; ix++)
		{
			Transform t = parent.GetChild(ix);
			if(t.name == name)
			{
				return t;
			}
			if(t.childCount > 0)
			{
				Transform tout = FindChildTransform(name, t);
				if(tout != null)
				{
					return tout;
				}
			}
		}
		return null;
	}

	public void ShowOnScreenText(string text, float timeout)
	{
		Debug.Log ("TODO: ShowOnScreenText " + text);
	}

	public static Transform GetRootTransform(Transform tf)
	{
		while(tf.parent != null)
		{
			tf = tf.parent;
		}
		return tf;
	}

	/// <summary>
	/// True when transf is tf itself or any of its ancestors.
	/// </summary>
	public static bool IsParentTransform(Transform tf, Transform transf)
	{
		if(tf == transf)
			return true;

		while(tf.parent != null)
		{
			tf = tf.parent;
			if(tf == transf)
				return true;
		}

		return false;
	}
	public virtual void EnableCharacter(bool enable, bool input = false)
	{
	}
}
