using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's access to the billing service: its products and purchases.
/// </summary>
public class IAPManager : MonoBehaviour
{
	private static IAPManager _instance;

	public static IAPManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public Product GetProduct(string id)
	{
		return Store.GetProduct(id);
	}

	/// <summary>
	/// done gets whether the product was paid.
	/// </summary>
	public void Buy(string id, System.Action<bool> done)
	{
		Store.Purchase(id, delegate(Product p, bool paid) { done(paid); });
	}
}
