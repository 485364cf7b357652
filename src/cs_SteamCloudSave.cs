// SKELETON: compile shell, to be replaced by the real implementation.
public static class cs_SteamCloudSave {
    public static bool Write(cs_SaveGameData data) { throw new System.NotImplementedException(); }
    public static cs_SaveGameData Synchronize(cs_SaveGameData local, bool forceLocal) { throw new System.NotImplementedException(); }
}
