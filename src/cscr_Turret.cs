using UnityEngine;

public class cscr_Turret : cscr_Equipment
{
	private Transform trf_objectsContainer;

	public Transform objectsContainer { get { return trf_objectsContainer; } }

	protected override void Awake()
	{
		base.Awake();

		// Projectiles fired by this turret are parented here, so they do not move with the turret.
		trf_objectsContainer = new GameObject().transform;
		trf_objectsContainer.name = name + "_Container(Instantiated)";
	}

	protected virtual void OnDestroy()
	{
		if(trf_objectsContainer) //Destroying SceneLoader will not destroy parent gameObject (cscr_Init)
		{
			Destroy(trf_objectsContainer.gameObject);
		}
	}

	/// <summary>
	/// DetachChildren first so projectiles still in flight survive when the container is destroyed.
	/// </summary>
	public virtual void CleanAndDestroy(bool fromUpgrade)
	{
		if(trf_objectsContainer) //Destroying SceneLoader will not destroy parent gameObject (cscr_Init)
		{
			trf_objectsContainer.DetachChildren();
			Destroy(trf_objectsContainer.gameObject);
		}
		Destroy(gameObject);
	}
}
