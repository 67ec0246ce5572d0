using UnityEngine;

/// <summary>
/// This menu forces the game to close.
/// </summary>
public class ExitGameSheet : MenuSheet {
	public TweenVolume MenuVolume;

	/// <summary>
	/// When our fade in completes we quit the application.
	/// </summary>
	public override void OnFadeInCompleted() {
		base.OnFadeInCompleted();
		
		// Quit waits for the fade-in to finish so the audio tween set at fade start can run.
		Application.Quit();
	}

	public override void OnFadeInStarted() {
		base.OnFadeInStarted();

		// When we fade, let the sound fade as well
		MenuVolume.to = MenuVolume.audioSource.volume;
		MenuVolume.duration = 1.0F;
		MenuVolume.PlayReverse();
	}
}
