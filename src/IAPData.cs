/*
 * Inspector-set integer arrays for vehicles and items.
 */
using UnityEngine;

public class IAPData : MonoBehaviour
{
	public int[]				Vehicles;
	public int[]				Items;
}
