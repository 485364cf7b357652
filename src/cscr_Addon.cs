using UnityEngine;

//	refineries / mining drones
public class cscr_Addon : cscr_Equipment {

	protected override void Awake()
	{
        base.Awake();
	}

    /// <summary>
    /// Clean stuff up when the addon is destroyed
    /// </summary>
    public virtual void CleanAndDestroy()
    {
        // Only this add-on's GameObject is destroyed here; subclasses extend this to remove what
        // they own.
        Destroy(gameObject);
    }
}
