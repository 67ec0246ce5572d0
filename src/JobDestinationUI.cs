using UnityEngine;

/// <summary>
/// The destinations of a job to choose from; a choice takes the job there.
/// </summary>
public class JobDestinationUI : MonoBehaviour
{
	/// <summary>
	/// A button with a label and a logo sprite, one for each destination.
	/// </summary>
	public GameObject ItemPrefab;
	public GameObject List;

	/// <summary>
	/// The company's logo: "logo_" and its name in lower case, spaces as underscores.
	/// </summary>
	public string FindSpriteName(string company)
	{
		return company == null ? null : "logo_" + company.ToLowerInvariant().Replace(' ', '_');
	}

	public void Initialize(Job j, IWCargoCenter cc, CargoBase cb)
	{
		gameObject.SetActive(true);
		foreach (Transform t in List.transform)
			DestroyImmediate(t.gameObject);
		foreach (JobDestination d in j.Destinations)
		{
			GameObject item = NGUITools.AddChild(List, ItemPrefab);
			item.name = d.Company;
			item.GetComponentInChildren<UILabel>().text = d.Company + (d.International ? " (abroad)" : "") + ", $" + d.Reward;
			item.GetComponentInChildren<UISprite>().spriteName = FindSpriteName(d.Company);
			JobDestination jd = d;
			item.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate
			{
				Hide();
				j.DestinationCompany = jd.Company;
				(GameManager.Instance() as CTSGameManager).OnTakeJobDestination(j, jd, cc, cb);
			}));
		}
		UIHelper.Instance.AddAll(transform, true);
	}

	public void Hide()
	{
		UIHelper.Instance.RemoveAll(transform);
		gameObject.SetActive(false);
	}
}
