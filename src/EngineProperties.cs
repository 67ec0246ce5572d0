using UnityEngine;

public class EngineProperties : MonoBehaviour {

	public int				ID = -1;			// Item ID, 0 for default
	public string			Name;				// Used in GUI, send text or localization ID "loc://text"

	// Store IAP
	public string			IAPId;
	public int				Price;

	public int				UnlockValue;	// unlocking value (overrides price)

	public float			ShiftTime = 0.5f;
	public TorqueCurveData[]	TorqueCurve;
	public float[]				Gears;
	public float			FinalDrive;
	public float			FuelConsumption;
	public float			Tank;

	#region
	/// <summary>
	/// ID 0 is the default engine and is always owned; setting ownership only affects IDs above
	/// zero.
	/// </summary>
	public bool Owned {
		get {
			// Cache the player as its called multiple times per frame in the UI
			if(_local == null)
				_local = LocalPlayer.Instance();

			// default model 000
			return (ID == 0 || _local.IsItem(ID)); 
		} set {

			// Cache the player as its called multiple times per frame in the UI
			if(_local == null)
				_local = LocalPlayer.Instance();

			if(ID > 0) {
				if(value) {
					_local.AddItem(ID);
				} else {
					_local.RemoveItem(ID);
				}
			}
		}
	}
	#endregion
	
	private LocalPlayer _local;

}
