// SKELETON: compile shell, to be replaced by the real implementation.
using System;
public class cs_StatManager {
    public static cs_StatManager Instance { get { throw new NotImplementedException(); } }
    public object GetStatValue(string stat, Type type) { throw new NotImplementedException(); }
    public void InvokeStatUpdate(string stat, object value, Type type) { throw new NotImplementedException(); }
}
