using UnityEngine;

public static class cscr_SaveManager
{
    #region FIELDS
    public const int int_maxLevel = 19;

    private static cs_SaveGameData saveGameData = new cs_SaveGameData();

    #endregion

    #region MONO METHODS

    public static void Init()
    {
        cs_AchievementManager.Instance.init();

        // Load returns null when the save cannot be read or written; the data held so far is kept.
        saveGameData = cs_LocalSave.Load() ?? saveGameData;
        SyncMaxLevel(saveGameData.LastLevel);

        //Ensures Achievements that are not in save are updated
        cs_AchievementManager.Instance.UnlockAchievement("NOT_A_PIRATE");
    }

    #endregion

    #region METHODS

    public static void NewGame()
    {
        saveGameData = new cs_SaveGameData();
        cs_LocalSave.Save(saveGameData);
    }

    /// <summary>
    /// A negative lastPlayed means "same as level".
    /// </summary>
    public static void SaveLevel(int level, int lastPlayed = -1)
    {
        saveGameData.LastLevel = level;
        saveGameData.LastPlayed = (lastPlayed < 0)? level: lastPlayed;
        cs_LocalSave.Save(saveGameData);
        SyncMaxLevel(saveGameData.LastLevel);
    }

    public static int GetLastLevel()
    {
        return saveGameData.LastLevel;
    }
    public static int GetLastPlayed()
    {
        return saveGameData.LastPlayed;
    }

    public static void SetLastPlayed(int level)
    {
        // Changes memory only; it is persisted on the next SaveLevel or NewGame.
        saveGameData.LastPlayed = level;
    }


    private static void SyncMaxLevel(int maximumAchievedLevel)
    {
    } 

    #endregion
   
}
