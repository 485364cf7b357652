/// <summary>
/// Three weight classes numbered zero to two; Light is the default.
/// </summary>
public enum WeightClass {
	Light,
	Medium,
	Heavy,
}
