/*
 * Reports this achievement as unlocked if it already is, or when the LastLevelCompleted stat
 * equals 10.
 */
using UnityEngine;

public class MISSION_10_COMPLETE : cs_Achievement
{
    public override bool CheckUnlockStatus()
    {
        if (unlocked) return true;

        int value = (int)cs_StatManager.Instance.GetStatValue("LastLevelCompleted", typeof(int));
        if (value != 10) return false;

        return true;
    }
}
