/*
 * Holds a main object and an inspector-set array of other objects.
 */
using UnityEngine;

public class ExtractChildObjects : MonoBehaviour {

	public GameObject	MainObject;
	public GameObject[] Objects;
}
