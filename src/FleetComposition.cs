// SKELETON: compile shell, to be replaced by the real implementation.
public static class FleetComposition {
    public enum FleetComp { Mixed }
    public static FleetComp CheckFleetComposition(cscr_PlayerUnit[] chosenUnits) { throw new System.NotImplementedException(); }
}
