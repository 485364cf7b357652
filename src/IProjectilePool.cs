/// <summary>
/// Contract for a pool that takes projectiles back and offers a bonus status effect.
/// </summary>
public interface IProjectilePool {
	cscr_StatusEffect se_BonusStatusEffect { get; }
	void ReturnProjectile(cscr_Projectile projectile);
}
