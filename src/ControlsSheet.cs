using UnityEngine;


/// <summary>
/// This menu sheet allows users to change the input method they would like to control their character.
/// </summary>
public class ControlsSheet : MenuSheet {
	/// <summary>
	/// These widgets represent the different input modes that are available. The widget will detect the inputmode by the id that is assigned to it.
	/// </summary>
	public UIToggle[] PlayerInput;

	/// <summary>
	/// These widgets represent the different gearbox types that are available. The widget will detect the gearbox type by the id that is assigned to it.
	/// </summary>
	public UIToggle[] Gearbox;

	/// <summary>
	/// The color of the font on the widget when selected.
	/// </summary>
	public Color SelectedColor;

	/// <summary>
	/// The color of the font on the widget when not selected.
	/// </summary>
	public Color DeSelectedColor;

	/// <summary>
	/// The current steering mode.
	/// </summary>
	public UILabel SteeringLbl;

	public UILabel GearboxLbl;

	public AudioClip StartEngine;

	public MenuSheet Loadlevel;

	private bool _changed;

	public override void ActivateSheet() {
		base.ActivateSheet();

		// Initialize the steering controls
		PlayerInput[(int)_local.InputMode].value = true;
		
		// The toggle arrays are indexed by enum value, so each array's order must match its enum.
		var t = PlayerInput[(int)_local.InputMode].GetComponent<Tag>();
		SteeringLbl.text = t.StringValue;

		// eNone is never used as an index. It is replaced by automatic, and the change is saved
		// only if a toggle also changes.
		if (_local.Gearbox == GearboxType.eNone) {
			_local.Gearbox = GearboxType.eAutomatic;
		}

		Gearbox[(int)_local.Gearbox].value = true;
		
		t = Gearbox[(int)_local.Gearbox].GetComponent<Tag>();
		GearboxLbl.text = t.StringValue;
	}

	public override void OnNextButton() {
		if (_changed) {
			_local.Save(_data);
		}

		NGUITools.PlaySound(StartEngine, 0.5F);

		// Start our game
		Globals.NextLevelName = "IW_World";
		_manager.ActivateSheet(Loadlevel, false, 0.0F);
	}

	/// <summary>
	/// This function is a callback that can be assigned to the Event Delegate parameter.
	/// </summary>
	public void OnPlayerInputChanged() {
		// Events fired while the sheet is hidden, for example when ActivateSheet sets values, are
		// ignored and don't mark the settings changed.
		if (!_sheetVisible) {
			return;
		}
		
		UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = UIToggle.current.value ? SelectedColor : DeSelectedColor;
		
		// NGUI calls this for the deselected toggle too. That call only recolours its label.
		if (!UIToggle.current.value) {
			// This one is not selected
			return;
		}
		
		var t = UIToggle.current.GetComponent<Tag>();

		_local.InputMode = (Globals.InputModeType)t.IntValue;
		SteeringLbl.text = t.StringValue;

		_changed = true;
	}

	/// <summary>
	/// This function is a callback, called by the Event Delegate parameter.
	/// </summary>
	public void OnGearboxChanged() {
		if (!_sheetVisible) {
			return;
		}
		
		UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = UIToggle.current.value ? SelectedColor : DeSelectedColor;
		
		if (!UIToggle.current.value) {
			// This one is not selected
			return;
		}
		
		var t = UIToggle.current.GetComponent<Tag>();

		_local.Gearbox = (GearboxType)t.IntValue;
		GearboxLbl.text = t.StringValue;

		_changed = true;
	}

}
