using UnityEngine;

/// <summary>
/// Holds the widgets and objects of a compound control, e.g. a toggle's label.
/// </summary>
public class WidgetHelper : MonoBehaviour
{
	public UIWidget[] Widgets;
	public GameObject[] Objects;
}
