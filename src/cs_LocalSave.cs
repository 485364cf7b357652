using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Static wrapper that keeps one save file under Application.persistentDataPath and mirrors it to
/// Steam cloud storage when Steam is up.
/// </summary>
public static class cs_LocalSave
{
    private const string FILE_NAME = "localGOASave.dat";

    /// <summary>
    /// Returns false if either the local write or the cloud write fails; the local file is written
    /// first, so a cloud failure still leaves it updated.
    /// </summary>
    public static bool Save(cs_SaveGameData saveGameData)
    {
        //Locally save the file
        if (!SaveData(saveGameData, FILE_NAME))
        {
            return false;
        }

        // Save it to the cloud
        if (SteamManager.Initialized)
        {
            if (!cs_SteamCloudSave.Write(saveGameData))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns null on any read, write or sync failure, so callers must handle a null result.
    /// </summary>
    public static cs_SaveGameData Load(bool forceLocal = false)
    {
        cs_SaveGameData localSave = null;

        // Load the local save
        if (File.Exists(Application.persistentDataPath + "/" + FILE_NAME))
        {
            if (!LoadData<cs_SaveGameData>(out localSave, FILE_NAME))
            {
                return null;
            }
        }
        else
        {
            // With no file yet, a default save is created and written straight away, so later
            // loads find a file.
            localSave = new cs_SaveGameData();
            // Save a local save file
            if (!SaveData(localSave, FILE_NAME))
            {
                return null;
            }
        }

        if (SteamManager.Initialized)
        {
            // forceLocal is passed through to the cloud sync; a null result aborts the whole load.
            cs_SaveGameData cloudSave = cs_SteamCloudSave.Synchronize(localSave, forceLocal);
            if (cloudSave == null)
            {
                return null;
            }

            // Equals compares only the encoded last level, so a cloud copy differing only in last
            // played is not written locally.
            if (!cloudSave.Equals(localSave))
            {
                // Note, this is not failsafe and can result in all progress being lost
                // However the alternative means unlocked progress can be lost. This is chosen as worst case.
                localSave = cloudSave;
                if (!SaveData(cloudSave, FILE_NAME))
                {
                    return null;
                }
            }
        }
        return localSave;
    }

    //Writes generic data to a file
    private static bool SaveData(System.Object Data, string FileName)
    {
        BinaryFormatter bf = new BinaryFormatter();

        string saveFile = Application.persistentDataPath + "/" + FileName;

        // Logged before the write, so it appears even when the write fails.
        Debug.Log("Saved to " + saveFile);

        FileStream file = null;

        try
        {
            // File.Create truncates an existing file, so a failed Serialize can leave a partial
            // save behind.
            file = File.Create(saveFile);

            bf.Serialize(file, Data);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("SaveGame Failed :" + saveFile + string.Empty + e.Message);
        }
        finally
        {
            if (file != null)
            {
                file.Close();
                file.Dispose();
            }
        }

        return false;
    }

    //Loads Generic data from file using type T. Suggested class should have 0 paremeters in constructor
    private static bool LoadData<T>(out T Data, string Filename) where T : class
    {
        string saveFile = Application.persistentDataPath + "/" + Filename;
        Data = null;
        BinaryFormatter bf = new BinaryFormatter();
        // The binder rejects any type other than T, and a rejection surfaces as a failed load.
        bf.Binder = new SaveDataBinder(typeof(T));
        FileStream file = null;

        try
        {
            file = File.Open(saveFile, FileMode.Open);
            // "as T" yields null on a type mismatch, which is reported as failure rather than
            // thrown.
            Data = bf.Deserialize(file) as T;
            return (Data != null);
        }
        catch (Exception e)
        {
            Debug.Log("LoadGame failed :" + saveFile + string.Empty + e.Message);
            return false;
        }
        finally
        {
            if (file != null)
            {
                file.Close();
                file.Dispose();
            }
        }
    }

    //Only allows the expected save type to be created while reading a save file
    internal sealed class SaveDataBinder : SerializationBinder
    {
        private readonly Type allowedType;

        public SaveDataBinder(Type allowedType)
        {
            this.allowedType = allowedType;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Matches on the full type name only; the assembly name is ignored.
            if (typeName == allowedType.FullName)
            {
                return allowedType;
            }
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }
}
