/// <summary>
/// An achievement is named by its class, which is its Steam API name (e.g. MISSION_10_COMPLETE).
/// Subclasses tell from the stats whether it is earned.
/// </summary>
public abstract class cs_Achievement
{
    protected bool unlocked;

    public string ApiName
    {
        get { return GetType().Name; }
    }

    public bool Unlocked
    {
        get { return unlocked; }
        set { unlocked = value; }
    }

    public virtual bool CheckUnlockStatus()
    {
        return unlocked;
    }
}
