// SKELETON: compile shell, to be replaced by the real implementation.
public abstract class cs_Achievement {
    protected bool unlocked;
    public virtual bool CheckUnlockStatus() { throw new System.NotImplementedException(); }
}
