/*
 * Inspector data for one cargo: its ID, trailer material and slot, prefab, plus a runtime data
 * index.
 */
using UnityEngine;

public class CargoProperties : MonoBehaviour
{
	#region Variables

	public int ID;
	public int TrailerMaterialSlot;
	public Material	TrailerMaterial;
	public GameObject	Prefab;

	private int	_dataIdx;
	#endregion

	#region Properties
	public int DataIdx
	{
		get
		{
			return _dataIdx;
		}
		set
		{
			_dataIdx = value;
		}
	}
	#endregion
}
