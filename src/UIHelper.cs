using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The buttons a gamepad can reach. With a gamepad, Horizontal moves the focus over the active ones and
/// Submit clicks the focused one.
/// </summary>
public class UIHelper : MonoBehaviour
{
	private static UIHelper _instance;
	private List<UIButton> _buttons = new List<UIButton>();
	private UIButton _focus;

	public static UIHelper Instance { get { return _instance; } }

	void Awake()
	{
		_instance = this;
	}

	public void Clear()
	{
		_buttons.Clear();
		_focus = null;
	}

	public void Add(UIButton button)
	{
		if (!_buttons.Contains(button))
			_buttons.Add(button);
	}

	/// <summary>
	/// Adds the buttons under root; focus: the first of them takes the focus.
	/// </summary>
	public void AddAll(Transform root, bool focus)
	{
		UIButton[] buttons = root.GetComponentsInChildren<UIButton>();
		foreach (UIButton b in buttons)
			Add(b);
		if (focus && buttons.Length > 0)
			_focus = buttons[0];
	}

	public void RemoveAll(Transform root)
	{
		_buttons.RemoveAll(b => GameManager.IsParentTransform(b.transform, root));
		if (_focus != null && !_buttons.Contains(_focus))
			_focus = null;
	}

	void Update()
	{
		GameManager gm = GameManager.Instance();
		if (gm == null || !gm.IsGamepad())
			return;
		List<UIButton> active = _buttons.FindAll(b => b != null && b.gameObject.activeInHierarchy);
		if (active.Count == 0)
			return;
		if (Input.GetButtonDown("Horizontal"))
			_focus = active[(active.IndexOf(_focus) + (Input.GetAxisRaw("Horizontal") > 0 ? 1 : active.Count - 1) + active.Count) % active.Count];
		if (Input.GetButtonDown("Submit") && active.Contains(_focus))
			_focus.OnClick();
	}
}
