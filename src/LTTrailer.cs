using UnityEngine;

/// <summary>
/// A light truck's trailer, carrying light cargo.
/// </summary>
public class LTTrailer : MonoBehaviour
{
	public Job Job;
	public int PrefabIdx;
	public Renderer Renderer;
}
