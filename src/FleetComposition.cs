using System.Linq;

/// <summary>
/// Classifies the deployed fleet by the unit names of its ships, the way the end screen counts them:
/// no ships, ships of one kind only, or a mix of kinds.
/// </summary>
public static class FleetComposition
{
    public enum FleetComp { None, SingleType, Mixed }

    public static FleetComp CheckFleetComposition(cscr_PlayerUnit[] chosenUnits)
    {
        if (chosenUnits == null || chosenUnits.Length == 0)
        {
            return FleetComp.None;
        }
        if (chosenUnits.Select(unit => unit.str_unitName).Distinct().Count() == 1)
        {
            return FleetComp.SingleType;
        }
        return FleetComp.Mixed;
    }
}
