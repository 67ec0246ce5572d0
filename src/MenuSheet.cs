using UnityEngine;

/// <summary>
/// Base of the menu sheets. The manager calls ActivateSheet, then OnFadeInStarted, and OnFadeInCompleted
/// when the fade is done; DeactivateSheet when another sheet replaces it.
/// </summary>
public class MenuSheet : MonoBehaviour
{
	/// <summary>
	/// The sheet that OnNextButton opens.
	/// </summary>
	public MenuSheet NextSheet;

	protected LocalPlayer _local;
	protected GameDataProperties _data;
	protected MenuManager _manager;

	/// <summary>
	/// True from the start of the fade-in until the sheet is deactivated; still false in ActivateSheet.
	/// </summary>
	protected bool _sheetVisible;

	protected virtual void Awake()
	{
		_local = LocalPlayer.Instance();
		_manager = NGUITools.FindInParents<MenuManager>(gameObject);
		GameObject data = GameObject.Find("_GameData_");
		if (data != null)
			_data = data.GetComponent<GameDataProperties>();
	}

	protected virtual void Update()
	{
	}

	public virtual void ActivateSheet()
	{
	}

	public virtual void DeactivateSheet()
	{
		_sheetVisible = false;
	}

	public virtual void OnFadeInStarted()
	{
		_sheetVisible = true;
	}

	public virtual void OnFadeInCompleted()
	{
	}

	public virtual void OnNextButton()
	{
		_manager.ActivateSheet(NextSheet, false, 0.6f);
	}

	public virtual void OnPrevButton()
	{
		_manager.ActivatePrevious();
	}
}
