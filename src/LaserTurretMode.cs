/// <summary>
/// Three turret modes; Laser is zero and so the default.
/// </summary>
public enum LaserTurretMode {
	Laser,
	Water,
	EMP
}
