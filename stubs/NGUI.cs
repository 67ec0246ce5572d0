// Stand-in for NGUI, the UI package: widgets keep their text and colour, buttons and toggles run their
// delegates as NGUI does, grids order their children, tweens run over frames. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback _call;

	public EventDelegate(Callback call) { _call = call; }

	public static void Execute(List<EventDelegate> list)
	{
		if (list != null)
			foreach (var d in list.ToArray()) d._call?.Invoke();
	}
}

public class BetterList<T> : List<T>
{
	public T Pop()
	{
		T item = this[Count - 1];
		RemoveAt(Count - 1);
		return item;
	}
}

public static class NGUITools
{
	public static T AddMissingComponent<T>(GameObject go) where T : Component => go.GetComponent<T>() ?? go.AddComponent<T>();
	public static T FindInParents<T>(GameObject go) where T : Component => go.GetComponentInParent<T>();

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.SetParent(parent.transform, false);
		go.layer = parent.layer;
		return go;
	}

	/// <summary>Plays the clip once on a new "NGUI Sound" object.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		if (clip == null) return null;
		var source = new GameObject("NGUI Sound").AddComponent<AudioSource>();
		source.PlayOneShot(clip, volume);
		return source;
	}
}

public abstract class UIRect : MonoBehaviour
{
	public Transform cachedTransform => transform;
	/// <summary>
	/// The body is empty in this stub, so anchors are never recalculated; in NGUI this call
	/// repositions the rect against its anchor targets.
	/// </summary>
	public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}

public class UIPanel : UIRect { }

public class UIButtonColor : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public void UpdateColor(bool instant) { }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;

	/// <summary>A click: runs onClick with current set, unless the button is disabled.</summary>
	public void OnClick()
	{
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = previous;
	}
}

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;
	/// <summary>Toggles of one non-zero group under the same parent switch each other off.</summary>
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] private bool _value;

	public bool value
	{
		get { return _value; }
		set
		{
			if (_value == value) return;
			if (value && group != 0 && transform.parent != null)
				foreach (Transform t in transform.parent)
				{
					var other = t.GetComponent<UIToggle>();
					if (other != null && other != this && other.group == group) other.value = false;
				}
			_value = value;
			UIToggle previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform) list.Add(t);
		return list;
	}

	/// <summary>Lays the children out in a row, in child order.</summary>
	public void Reposition()
	{
		int i = 0;
		foreach (Transform t in transform) t.localPosition = new Vector3(cellWidth * i++, 0f, 0f);
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();
}

public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;
	private GameObject _centered;

	public GameObject centeredObject => _centered;

	public void CenterOn(Transform target)
	{
		_centered = target != null ? target.gameObject : null;
		// The panel is not moved here, and onFinished fires at once inside CenterOn. In NGUI,
		// CenterOn springs the panel toward the target over several frames and calls onFinished
		// when that spring stops.
		onFinished?.Invoke();
	}
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	private float _factor;
	private int _direction;

	public void SetOnFinished(EventDelegate.Callback del)
	{
		onFinished.Clear();
		onFinished.Add(new EventDelegate(del));
	}

	public void PlayForward() => _direction = 1;
	public void PlayReverse() => _direction = -1;

	public void ResetToBeginning()
	{
		_factor = 0f;
		Sample(0f);
	}

	/// <summary>Runs on real time, so a paused game still fades.</summary>
	protected virtual void Update()
	{
		if (_direction == 0) return;
		_factor = duration > 0f ? Mathf.Clamp01(_factor + _direction * Time.unscaledDeltaTime / duration) : (_direction > 0 ? 1f : 0f);
		Sample(_factor);
		if (_factor == (_direction > 0 ? 1f : 0f))
		{
			_direction = 0;
			EventDelegate.Execute(onFinished);
		}
	}

	protected virtual void Sample(float factor) { }
}

public class TweenAlpha : UITweener
{
	public float from, to = 1f;
	public float value { get; set; }
	protected override void Sample(float factor) => value = Mathf.Lerp(from, to, factor);
}

/// <summary>
/// The tween has no Sample override in this stub, so it only times out and raises onFinished
/// without changing the transform's scale. NGUI's TweenScale scales the transform as it plays.
/// </summary>
public class TweenScale : UITweener { }

public class TweenVolume : UITweener
{
	public float from, to = 1f;
	public AudioSource audioSource => GetComponent<AudioSource>();

	protected override void Sample(float factor)
	{
		if (audioSource != null) audioSource.volume = Mathf.Lerp(from, to, factor);
	}
}
