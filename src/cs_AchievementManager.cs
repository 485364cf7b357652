// SKELETON: compile shell, to be replaced by the real implementation.
public class cs_AchievementManager {
    public static cs_AchievementManager Instance { get { throw new System.NotImplementedException(); } }
    public void init() { throw new System.NotImplementedException(); }
    public void UnlockAchievement(string apiName) { throw new System.NotImplementedException(); }
}
