/// <summary>
/// Equipment slot whose equipment is read back as a cscr_Addon.
/// </summary>
class cscr_AddonSlot : cscr_EquipmentSlot
{
	public cscr_Addon GetAddon()
	{
		return Equipment as cscr_Addon;
	}
}
