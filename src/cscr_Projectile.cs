/*
 * Moves a projectile straight forward each frame, detects hits by raycasting along the path
 * covered since the last check, and applies its status effect to the unit hit. Every flight ends
 * in Explode, on a hit or once the lifetime runs out. Explode plays sound and hit effects, then
 * schedules ReturnProjectile, which hands the projectile back to its firer's pool or destroys it.
 * Effect instances are created once per projectile and reused across pooled flights.
 * FireProjectile must be called for each new flight to reset timers and the raycast start point.
 */
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;

public class cscr_Projectile : MonoBehaviour
{
	public float flt_lifetime = 3f;
	public float flt_movementSpeed = 100f;
	public float flt_dieTimeAfterHit = 1f;
	public Detonator dtn_hitExplosion;
	public ParticleSystem ps_hitExplosion;
	/// <summary>
	/// When set, two hit-effect instances alternate, so the previous one can finish while a new hit
	/// plays.
	/// </summary>
	public bool cache_ps_hitExplosion;
	/// <summary>
	/// When set, the hit effect is parented to the unit hit and follows it.
	/// </summary>
	public bool ps_childOnHit;

	public cscr_StatusEffect se_statusEffect;
	/// <summary>
	/// Entity that fired the projectile, used for bonuses.
	/// </summary>
	public IProjectilePool ipp_firedBy;

	public AudioClip ac_hitSoundEffect;
	public Detonator dtn_muzzleFlash;
	
	/// <summary>
	/// Set once the flight has ended; Update then stops moving and checking for hits.
	/// </summary>
	protected bool bool_collided;

	private Transform trf_origin;
	private GameObject gobj_target;
	private Transform trf_objectsContainer;
	/// <summary>
	/// Start of the next hit raycast. It must be reset at each launch so the first check does not
	/// sweep from an old position.
	/// </summary>
	private Vector3 vct3_lastRaycastPos;

	private float flt_lifeRemaining;

	public Transform _transform { get; protected set; }
	protected Rigidbody _rigidbody;

	private Detonator dtn_muzzleFlashInstance;
	private Detonator dtn_hitExplosionInstance;
	private ParticleSystem ps_hitExplosionInstance;
	private ParticleSystem ps_hitExplosionInstanceCached;

	public Transform Origin
	{
		get { return trf_origin; }
		set { trf_origin = value; }
	}

	public GameObject Target
	{
		get { return gobj_target; }
		set { gobj_target = value; }
	}

	public Transform ObjectsContainer
	{
		get { return trf_objectsContainer; }
		set { trf_objectsContainer = value; }
	}

	public cscr_StatusEffect StatusEffect
	{
		// Needs ipp_firedBy to be set, since the firer's bonus is multiplied in.
		get { return se_statusEffect * ipp_firedBy.se_BonusStatusEffect; }
	}

	protected virtual void Awake()
	{
		_transform = transform;
		flt_lifeRemaining = flt_lifetime;
		_rigidbody = GetComponent<Rigidbody>();
	}

	private void Start()
	{
		// FireProjectile also sets this, which matters for pooled instances whose Start has
		// already run.
		vct3_lastRaycastPos = _transform.position;
	}

	private void OnDestroy()
	{
		if (dtn_muzzleFlashInstance)
			Destroy(dtn_muzzleFlashInstance.gameObject);

		if (dtn_hitExplosionInstance)
			Destroy(dtn_hitExplosionInstance.gameObject);

		if (ps_hitExplosionInstance)
			Destroy(ps_hitExplosionInstance.gameObject);

		if (ps_hitExplosionInstanceCached)
			Destroy(ps_hitExplosionInstanceCached.gameObject);
	}

	
	protected virtual void Update()
	{
		if (cscr_Flags.Paused)
			return;

		if (bool_collided)
			return;

		// Moves along local forward at flt_movementSpeed units per second.
		_transform.Translate(Vector3.forward * (flt_movementSpeed * Time.deltaTime));

		//Dispose stranded projectiles
		flt_lifeRemaining -= Time.deltaTime;
		// Projectiles that hit nothing end when the lifetime expires, with sound but no hit
		// effect.
		if (flt_lifeRemaining <= 0f)
		{
			bool_collided = true;
			Explode(false);
			return;
		}

		var hit = HasHit();
		if (hit.collider == null)
			return;

		// Kinematic stops physics from moving the projectile after the hit.
		bool_collided = true;
		if (_rigidbody)
			_rigidbody.isKinematic = true;

		// Snaps to the exact hit point so the effects and the area of effect start there.
		_transform.position = hit.point;

		var hitUnit = hit.collider.GetComponent<cscr_AIUnit>();
		// Applied even when the collider has no cscr_AIUnit, in which case hitUnit is null.
		StatusEffect.ApplyStatusEffect(hitUnit, _transform.position);
		Explode(hitUnit != null);

		if (ps_childOnHit && hitUnit != null && ps_hitExplosionInstance != null)
			ps_hitExplosionInstance.transform.parent = hitUnit.transform;
	}

	private void OnDrawGizmos()
	{
		// Editor gizmo showing the area-of-effect radius.
		if (StatusEffect.AOE_Range <= 0f)
			return;

		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(_transform.position, StatusEffect.AOE_Range);
	}

	protected RaycastHit HasHit()
	{
		var vct3dir = _transform.position - vct3_lastRaycastPos;
		var flt_distance = vct3dir.magnitude;

		RaycastHit hit;
		// Casts from the last checked position to the current one, so fast projectiles cannot pass
		// through thin colliders between frames. With no hit, the returned struct has a null
		// collider.
		Physics.Raycast(vct3_lastRaycastPos, vct3dir, out hit, flt_distance, 16400);
		vct3_lastRaycastPos = _transform.position;

		return hit;
	}

	protected void Explode(bool showExplosion)
	{

		// The hit sound is skipped if the audio manager is already playing on this transform.
		if (ac_hitSoundEffect && !cscr_AudioManager.Instance.IsPlaying(_transform))
		{
			cscr_AudioManager.Instance.Play(ac_hitSoundEffect, _transform, true, 1f, true, 1f, 120f, 0f, true);
		}

		// Stops the projectile's own particles, such as trails.
		var particleSystems = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particleSystems.Length; ++i)
		{
			particleSystems[i].Stop(false);
		}

		if (showExplosion)
		{
			if (dtn_hitExplosion != null)
			{
				// The projectile's renderer is hidden while the explosion plays and shown again in
				// ReturnProjectile.
				var rend = GetComponent<Renderer>();
				if (rend)
					rend.enabled = false;

				// Instantiate a detonator if it is not already instantiated.
				if (!dtn_hitExplosionInstance)
				{
					dtn_hitExplosionInstance = Instantiate(dtn_hitExplosion);
					if (trf_origin != null)
						dtn_hitExplosionInstance.name = trf_origin.name + "_Projectile_Explosion(Instantiated)";

					// The detonator is kept for reuse instead of destroying itself after playing.
					dtn_hitExplosionInstance.bool_destroyOnFinish = false;
					dtn_hitExplosionInstance.explodeOnStart = false;
				}

				// Center & detonate explosion.
				dtn_hitExplosionInstance.transform.parent = trf_objectsContainer;
				dtn_hitExplosionInstance.transform.position = _transform.position;
				dtn_hitExplosionInstance.Explode();
			}

			if (ps_hitExplosion  != null)
			{
				var rend = GetComponent<Renderer>();
				if (rend)
					rend.enabled = false;

				// Swap trace: first hit creates A; second hit moves A to the cached slot, stops
				// it, and creates B; third hit caches B and reuses A.
				if (cache_ps_hitExplosion)
				{
					var temp = ps_hitExplosionInstanceCached;
					ps_hitExplosionInstanceCached = ps_hitExplosionInstance;
					if (ps_hitExplosionInstanceCached)
						ps_hitExplosionInstanceCached.Stop();

					ps_hitExplosionInstance = temp;
				}

				if (!ps_hitExplosionInstance)
				{
					ps_hitExplosionInstance = Instantiate(ps_hitExplosion) as ParticleSystem;
					if (trf_origin != null)
						ps_hitExplosionInstance.name = trf_origin.name + "_Projectile_Explosion(Instantiated)";
				}

				// Resets the reused instance before moving it to the container and playing it.
				ClearPS(ps_hitExplosionInstance);
				ps_hitExplosionInstance.transform.parent = trf_objectsContainer;
				ps_hitExplosionInstance.transform.position = _transform.position;
				ps_hitExplosionInstance.Play();
				// Once startLifetime plus duration has passed, the effect is cleared and parented
				// back to the projectile. For example, 1 + 2 gives 3 s.
				StartCoroutine(DisableHitPSAfterTime(ps_hitExplosionInstance));
				ps_hitExplosionInstance.simulationSpace = ParticleSystemSimulationSpace.World;

				ps_hitExplosionInstance.gameObject.SetActive(true);
			}
		}

		// The return is scheduled on cscr_Armory.Instance rather than on this component, after
		// flt_dieTimeAfterHit seconds.
		cscr_Armory.Instance.StartCoroutine(DestroyProjectile(flt_dieTimeAfterHit));
	}

	private void ClearPS(ParticleSystem ps)
	{
		if (ps == null)
			return;

		ps.Stop();
		ps.Clear();
		ps.gameObject.SetActive(false);
		ps.transform.parent = _transform;
		ps.transform.position = _transform.position;
	}

	private IEnumerator DisableHitPSAfterTime(ParticleSystem ps)
	{
		yield return new WaitForSeconds(ps.startLifetime + ps.duration);
		ClearPS(ps);
	}

	private IEnumerator DestroyProjectile(float time)
	{
		if (time > 0f)
			yield return new WaitForSeconds(time);

		ReturnProjectile();
	}

	private void ReturnProjectile()
	{
		// Returns early if this object was already destroyed during the delay.
		if (!this)
			return;

		gobj_target = null;

		if(_rigidbody)
			_rigidbody.isKinematic = false;

		var rend = GetComponent<Renderer>();
		if(rend)
			rend.enabled = true;

		// Pooled projectiles go back to their firer; ones with no firer are destroyed.
		if (ipp_firedBy != null)
			ipp_firedBy.ReturnProjectile(this);
		else
			Destroy(gameObject);
	}

	/// <summary>
	/// Prepares a pooled or new projectile for a new flight and plays the muzzle flash if one is
	/// set.
	/// </summary>
	public void FireProjectile()
	{
		flt_lifeRemaining = flt_lifetime;
		bool_collided = false;

		vct3_lastRaycastPos = _transform.position;

		if (!dtn_muzzleFlash)
			return;

		// The muzzle flash instance is created once and reused for later shots.
		if (!dtn_muzzleFlashInstance)
		{
			dtn_muzzleFlashInstance = Instantiate(dtn_muzzleFlash);
			dtn_muzzleFlashInstance.explodeOnStart = false;
		}

		dtn_muzzleFlashInstance.gameObject.SetActive(true);
		dtn_muzzleFlashInstance.transform.position = _transform.position;
		dtn_muzzleFlashInstance.transform.rotation = _transform.rotation;
		dtn_muzzleFlashInstance.transform.parent = trf_objectsContainer;
		dtn_muzzleFlashInstance.Explode();
	}

	public void UpgradeTo(cscr_Projectile upgrade)
	{
	    // Projectiles whose names match one of these are destroyed instead of receiving the new
	    // stats.
	    if (gameObject.name == "WaterCannon upgr 2_Projectile(Instantiated)" ||
	        gameObject.name == "GrenadeLauncherSmoke upgr 0(Clone)_Projectile(Instantiated)" ||
	        gameObject.name == "GrenadeLauncherSmoke upgr 1(Clone)_Projectile(Instantiated)" ||
	        gameObject.name == "GrenadeLauncherSmoke upgr 2(Clone)_Projectile(Instantiated)")
	    {
	        Destroy(gameObject);
	        return;
	    }

	    // A new lifetime takes effect at the next FireProjectile, because flt_lifeRemaining is not
	    // changed here.
	    flt_lifetime = upgrade.flt_lifetime;
		flt_movementSpeed = upgrade.flt_movementSpeed;
		flt_dieTimeAfterHit = upgrade.flt_dieTimeAfterHit;
		dtn_hitExplosion = upgrade.dtn_hitExplosion;
		ps_hitExplosion = upgrade.ps_hitExplosion;
		se_statusEffect = upgrade.se_statusEffect;
	}
}
