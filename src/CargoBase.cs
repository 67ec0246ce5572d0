using UnityEngine;

/// <summary>
/// Base of the cargo that waits at a cargo centre and that a vehicle carries. Its trigger is the pickup
/// zone: while the player's vehicle is in it without cargo, this is the current cargo and the trailer
/// button shows.
/// </summary>
public class CargoBase : MonoBehaviour
{
	public static CargoBase current;
	public Job Job;
	public IWCargoCenter CargoCenter;

	/// <summary>
	/// The kind of trailer the prefab is.
	/// </summary>
	public TrailerType Type;

	protected CTSGameManager GM
	{
		get { return GameManager.Instance() as CTSGameManager; }
	}

	/// <summary>
	/// Cargo that stays in sight at the centre it was delivered to; the rest goes back to the pool.
	/// </summary>
	public virtual bool IsVisibleCargo()
	{
		return true;
	}

	/// <summary>
	/// The pool key it was spawned under.
	/// </summary>
	public string GetCacheKey()
	{
		return "t|" + BaseType();
	}

	/// <summary>
	/// Takes off the cargo object it carries, if any.
	/// </summary>
	public virtual GameObject DetachCargo()
	{
		return null;
	}

	/// <summary>
	/// The trailer type and prefab index of its pool key, "-1" for cargo without a trailer.
	/// </summary>
	public virtual string BaseType()
	{
		return "-1";
	}

	public virtual void Reset()
	{
		Job = null;
		CargoCenter = null;
		if (current == this)
			current = null;
	}

	void OnTriggerEnter(Collider other)
	{
		if (Job == null || CargoCenter == null || other.GetComponentInParent<IWPlayer>() == null || GM.VIM.Cargo != null || (this is LightCargo && !(GM.VIM is LightTruck)))
			return;
		current = this;
		GM.OnCargoTriggered(true);
	}

	void OnTriggerExit(Collider other)
	{
		if (current != this || other.GetComponentInParent<IWPlayer>() == null)
			return;
		current = null;
		GM.OnCargoTriggered(false);
	}
}
