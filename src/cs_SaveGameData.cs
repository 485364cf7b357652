/*
 * Holds two level numbers for saving and stores only their encoded form. The constructor and
 * setters multiply by a constant and XOR, the getters reverse it, and the Encoded properties
 * return the stored numbers.
 */
using System;

[Serializable]
public class cs_SaveGameData
{
    [NonSerialized]
    private const int int_largeNumber = 271828;
    [NonSerialized]
    private const int int_xor = 34;

    private int lastLevel ;
    private int lastPlayed;

    public cs_SaveGameData(int lastLevel = 0, int lastPlayed = 0)
    {
        this.lastLevel = Encode(lastLevel);
        this.lastPlayed = Encode(lastPlayed);
    }

    public int LastLevel
    {
        get { return Decode(lastLevel);}
        set { lastLevel = Encode(value);}
    }
    public int LastPlayed
    {
        get { return Decode(lastPlayed);}
        set { lastPlayed = Encode(value);}
    }

    public int LastLevelEncoded
    {
        get { return lastLevel; }
    }
    public int LastPlayedEncoded
    {
        get { return lastPlayed; }
    }

    public override bool Equals(System.Object obj)
    {
        if (obj == null)
        {
            return false;
        }
        cs_SaveGameData p = obj as cs_SaveGameData;
        if ((System.Object)p == null)
        {
            return false;
        }
        // Only the last level decides equality, so two saves that differ only in last played count
        // as equal.
        return (lastLevel == p.lastLevel);
    }
    public bool Equals(cs_SaveGameData p)
    {
        if ((object)p == null)
        {
            return false;
        }
        return (lastLevel == p.lastLevel);
    }

    public override int GetHashCode()
    {
        return lastLevel + lastPlayed;
    }


    /// <summary>
    /// For example, level 3 gives 3 * 271828 = 815484, and XOR 34 gives 815454. Decoding XORs back
    /// to 815484 and divides to get 3. Levels above 7900 overflow the multiply.
    /// </summary>
    private int Encode(int levelUncoded)
    {
        return (levelUncoded * int_largeNumber) ^ int_xor;
    }
    private int Decode(int levelEncoded)
    {
        return (levelEncoded ^ int_xor) / int_largeNumber;
    }

}
