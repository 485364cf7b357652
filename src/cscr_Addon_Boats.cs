using UnityEngine;

public class cscr_Addon_Boats : cscr_Addon {

	public GameObject gobj_boat;				//the boats that are spawned when the build is required
	public GameObject gobj_anchorPosition;		//the transform that defines the spawn point of the boats

    /// <summary>
    /// The boat that is preloaded
    /// </summary>
	public GameObject boat { get { return gobj_boat; } }

	public GameObject anchorPosition { get { return gobj_anchorPosition; } }

	protected override void Awake(){
		base.Awake();
		// Without an anchor the add-on disables itself. A missing boat only warns, so gobj_boat
		// may still be null afterwards.
		if(gobj_anchorPosition == null){
			Debug.LogError("anchorPosition not defined for: " + this.name, this.gameObject);
			this.enabled = false;
			return;
		}
		if(gobj_boat == null){
			Debug.LogWarning("boat not defined for: " + this.name, this.gameObject);
		}
	}

    protected override void DoUpgrade(cscr_Equipment upgradeTo)
    {
        base.DoUpgrade(upgradeTo);
        cscr_Addon_Boats addon = upgradeTo as cscr_Addon_Boats;
        if (!addon)
            return;

        // Both references are replaced by the upgrade's, so later cleanup acts on the upgrade's
        // boat.
        gobj_boat = addon.gobj_boat;
        gobj_anchorPosition = addon.gobj_anchorPosition;
    }

    /// <summary>
    /// Clean stuff up when the addon is destroyed
    /// </summary>
    public override void CleanAndDestroy()
    {
        base.CleanAndDestroy();
        // Runs after the add-on's own destroy is requested, so the referenced boat object is
        // removed together with it.
        Destroy(gobj_boat);
    }
}
