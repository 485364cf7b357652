/*
 * A mine that checks every enabled frame for a collider on layer 14 within flt_maxRange and then
 * detonates: it plays its sound, spawns the detonator at its position, applies its status effect
 * there and destroys itself. It registers with the object cache on Awake and unregisters in
 * OnDestroy. An upgrade copies the effect, detonator prefab and sounds.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class cscr_Mine : cscr_Addon
{
    public Detonator dtn_detonatorPrefab;

    public AudioClip ac_detonateSound;
    public AudioClip ac_placeSound;

    public cscr_StatusEffect statusEffect = new cscr_StatusEffect(17, 0, 0, 0, 10);

    protected override void Awake()
    {
        base.Awake();

        //cache it to save speed
        cscr_ObjectCache.Instance.RegisterMine(this);
    }

    private void OnDestroy()
    {
        cscr_ObjectCache.Instance.UnregisterMine(this);
    }

    protected override void Update()
    {
        if (!enabled) { return; }

        // Only bit 14 is set, so OverlapSphere finds colliders on layer 14 alone.
        int mask = (1 << 14);
        //checks for colliders on that layer within the mine's range
        Collider[] hitColliders = Physics.OverlapSphere(_transform.position, flt_maxRange, mask);

        if (hitColliders.Length > 0)
        {
            Detonate();
        }
    }

    [ContextMenu("Detonate")]
    private void Detonate()
    {
        if (ac_detonateSound)
        {
			cscr_AudioManager.Instance.Play(ac_detonateSound, _transform, true, true);
        }

        var detonator = Instantiate(dtn_detonatorPrefab) as Detonator;
        detonator.transform.position = _transform.position;
        // The effect is applied at the mine's position with null as its first argument.
        statusEffect.ApplyStatusEffect(null, _transform.position);

        // Destroy runs at the end of the frame, and OnDestroy then takes the mine out of the
        // cache.
        Destroy(gameObject);
    }

    #region Upgrade

    protected override void DoUpgrade(cscr_Equipment upgradeTo)
    {
        // base.DoUpgrade is not called here, so a mine's targeter is not upgraded.
        var mineUp = upgradeTo as cscr_Mine;
        if (!mineUp)
        {
            return;
        }
        statusEffect = mineUp.statusEffect;
        dtn_detonatorPrefab = mineUp.dtn_detonatorPrefab;
        ac_detonateSound = mineUp.ac_detonateSound;
        ac_placeSound = mineUp.ac_placeSound;
    }
    
    #endregion
}
