/*
 * Base for installable gear: Awake caches the transform, range indicator and targeter, and Select
 * and DeSelect only toggle the range lines. Upgrade copies the data of the eqt_upgradesTo prefab
 * onto this object, instantiates that prefab to take its model container, destroys the rest of the
 * copy and steps one further along the upgrade chain. TotalPrice starts at int_price and adds each
 * upgrade's price.
 */
using UnityEngine;

public abstract class cscr_Equipment : MonoBehaviour
{
    public Texture2D tex2_icon;
    public Texture2D tex2_disabled;
    public Texture2D tex2_used;

    public int int_price;
    public WeightClass wc_weightClass;
    public Transform trf_modelContainer;
    public string str_equipmentName = "Name";

    public cscr_Equipment eqt_upgradesTo;

    public float flt_minRange = 5;
    public float flt_maxRange = 25;

    public GameObject gobj_upgradeparticle;

    public string str_tooltip = string.Empty;

    public cscr_RangeIndicator rangeIndicator { get; protected set; }
    public Transform _transform { get; protected set; }

    [System.NonSerialized]
    public cscr_Targeter targeter;

    public cscr_PlayerUnit ship { get; set; }

    public int TotalPrice { get; private set; }

    protected virtual void Awake()
    {
        _transform = transform;
        rangeIndicator = GetComponent<cscr_RangeIndicator>();

        targeter = GetComponent<cscr_Targeter>();

        TotalPrice = int_price;
    }

    protected virtual void Update()
    {
    }

    public void Select()
    {
        if (rangeIndicator)
        {
            rangeIndicator.drawLines = true;
        }
    }

    public void DeSelect()
    {
        if (rangeIndicator)
        {
            rangeIndicator.drawLines = false;
        }
    }

    #region UPGRADE

    public virtual void FirstBuy()
    {

    }

    public void Upgrade()
    {
        name = eqt_upgradesTo.name;
        str_equipmentName = eqt_upgradesTo.str_equipmentName;
        tex2_icon = eqt_upgradesTo.tex2_icon;
        tex2_disabled = eqt_upgradesTo.tex2_disabled;
        int_price = eqt_upgradesTo.int_price;
        // With a base price of 100 and an upgrade costing 150, int_price becomes 150 and
        // TotalPrice 250.
        TotalPrice += int_price;
        wc_weightClass = eqt_upgradesTo.wc_weightClass;
        flt_minRange = eqt_upgradesTo.flt_minRange;
        flt_maxRange = eqt_upgradesTo.flt_maxRange;
        str_tooltip = eqt_upgradesTo.str_tooltip;

        //upgrade effect:
        if (gobj_upgradeparticle != null)
        {
            Destroy(gobj_upgradeparticle);
            // Cancelling the pending DestroyGobjUpgrade keeps the old timer from removing the new
            // particle early, so the new one gets its full 2 seconds.
            CancelInvoke("DestroyGobjUpgrade");
        }

        if (eqt_upgradesTo.gobj_upgradeparticle != null)
        {
            gobj_upgradeparticle = Instantiate(eqt_upgradesTo.gobj_upgradeparticle, Vector3.zero, Quaternion.identity) as GameObject;
            // The particle is parented under a child named UpgradeHandle at its origin.
            gobj_upgradeparticle.transform.parent = _transform.FindChild("UpgradeHandle");
            gobj_upgradeparticle.transform.localPosition = Vector3.zero;
            Invoke("DestroyGobjUpgrade", 2f);
        }

        //save the actual transforms
        var parent = trf_modelContainer.parent;
        var container = trf_modelContainer;

        //do the upgrade
        var upgraded = Instantiate(eqt_upgradesTo, _transform.position, _transform.rotation) as cscr_Equipment;

        //copy the data over
        ApplyData(upgraded);
        DoUpgrade(upgraded);

        //reassign the model containgers
        trf_modelContainer = upgraded.trf_modelContainer;

        //destroy the container and the model
        var root = trf_modelContainer;
        // The walk reaches the top of the copy, since it was instantiated without a parent, and
        // that whole object is destroyed.
        while (root.parent != null)
        {
            root = root.parent;
        }
        Destroy(root.gameObject);
        Destroy(container.gameObject);

        // Destroy is deferred to the end of the frame, so moving the new container under the old
        // parent here takes it out of the copy before the copy is removed.
        trf_modelContainer.parent = parent;

        // Advances the chain, so the next Upgrade uses the step after this one.
        eqt_upgradesTo = eqt_upgradesTo.eqt_upgradesTo;
    }

    protected virtual void DoUpgrade(cscr_Equipment upgradeTo)
    {
        // The targeter takes its settings from the targeter on the upgrade copy.
        if (targeter)
        {
            targeter.UpgradeTo(upgradeTo.targeter);
        }
    }

    protected virtual void ApplyData(cscr_Equipment newEquipment)
    {

    }

    private void DestroyGobjUpgrade()
    {
        Destroy(gobj_upgradeparticle);
    }

    #endregion
}
