using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one menu sheet at a time. A new sheet is activated and faded in; the sheets it replaced are kept
/// for the way back.
/// </summary>
public class MenuManager : MonoBehaviour
{
	public MenuSheet FirstSheet;
	public SSNotification Notification;

	private MenuSheet _active;
	private MenuSheet _fading;
	private float _fadeEnd;
	private Stack<MenuSheet> _back = new Stack<MenuSheet>();

	void Start()
	{
		LocalPlayer.Instance().RealGameplay = true;
		ActivateSheet(FirstSheet, false, 0f);
	}

	void Update()
	{
		if (_fading != null && Time.time >= _fadeEnd)
		{
			MenuSheet sheet = _fading;
			_fading = null;
			sheet.OnFadeInCompleted();
		}
	}

	/// <summary>
	/// Refused (false) while a sheet is still fading in. back: the change goes back, so the old sheet
	/// is not kept for the way back.
	/// </summary>
	public bool ActivateSheet(MenuSheet sheet, bool back, float fadeTime)
	{
		if (_fading != null)
			return false;

		if (_active != null)
		{
			_active.DeactivateSheet();
			_active.gameObject.SetActive(false);
			if (!back)
				_back.Push(_active);
		}

		_active = sheet;
		sheet.gameObject.SetActive(true);
		sheet.ActivateSheet();
		sheet.OnFadeInStarted();
		_fading = sheet;
		_fadeEnd = Time.time + fadeTime;
		return true;
	}

	/// <summary>
	/// Goes back to the sheet shown before the active one.
	/// </summary>
	public void ActivatePrevious()
	{
		if (_back.Count > 0 && _fading == null)
			ActivateSheet(_back.Pop(), true, 0.6f);
	}
}
