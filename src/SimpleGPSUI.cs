using UnityEngine;

/// <summary>
/// The GPS dialog: without a job the nearest cargo centres to choose from; the way to fuel; the way to
/// the job's destination.
/// </summary>
public class SimpleGPSUI : MonoBehaviour
{
	/// <summary>
	/// A button with a label and a logo sprite, one for each cargo centre.
	/// </summary>
	public GameObject ItemPrefab;
	public GameObject List;
	public UIButton JobBtn;

	public void Show(Job job, IWManager.IWRouteData[] routes, string[] names, string[] sprites)
	{
		gameObject.SetActive(true);
		foreach (Transform t in List.transform)
			DestroyImmediate(t.gameObject);
		JobBtn.gameObject.SetActive(job != null);
		for (int i = 0; routes != null && i < routes.Length; ++i)
		{
			GameObject item = NGUITools.AddChild(List, ItemPrefab);
			item.name = names[i];
			item.GetComponentInChildren<UILabel>().text = names[i] + ", " + ((routes[i].path.Count - 1) * 6) + "km";
			item.GetComponentInChildren<UISprite>().spriteName = sprites[i];
			IWManager.IWRouteData rd = routes[i];
			item.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate
			{
				Hide();
				GM.OnNavigateToPU(rd);
			}));
		}
		UIHelper.Instance.AddAll(transform, true);
	}

	public void OnFuel()
	{
		Hide();
		GM.OnNavigateToFuel();
	}

	public void OnJob()
	{
		Hide();
		GM.OnNavigateToJob();
	}

	public void Hide()
	{
		UIHelper.Instance.RemoveAll(transform);
		gameObject.SetActive(false);
	}

	private CTSGameManager GM
	{
		get { return GameManager.Instance() as CTSGameManager; }
	}
}
