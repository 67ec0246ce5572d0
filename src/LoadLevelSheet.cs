using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This menu shows the level load text, and loads the level loader scene.
/// </summary>
public class LoadLevelSheet : MenuSheet {
    public TweenVolume MenuVolume;
	
	public override void OnFadeInCompleted() {
		base.OnFadeInCompleted();

		SceneManager.LoadScene("Levelloader");
	}
	
	public override void OnFadeInStarted() {
		base.OnFadeInStarted();

		// When we fade, let the sound fade as well
		MenuVolume.duration = 1.0F;
		MenuVolume.PlayReverse();
	}
}
