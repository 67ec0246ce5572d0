using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The level loader scene's script: loads the level named in Globals.NextLevelName.
/// </summary>
public class LevelLoader : MonoBehaviour
{
	void Start()
	{
		SceneManager.LoadScene(Globals.NextLevelName);
	}
}
