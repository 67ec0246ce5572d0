/*
 * Holds one height ratio value, set per object in the inspector.
 */
using UnityEngine;

public class CameraSettings : MonoBehaviour {

	public float HeightRatio = 0.5f;
}
