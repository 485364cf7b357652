using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;

/// <summary>
/// Keeps one copy of the save in Steam remote storage, serialized as the local file is.
/// </summary>
public static class cs_SteamCloudSave
{
    private const string FILE_NAME = "cloudSave.dat";

    /// <summary>
    /// Returns false if the data could not be serialized or written.
    /// </summary>
    public static bool Write(cs_SaveGameData data)
    {
        try
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            bf.Serialize(stream, data);
            byte[] arr_bytes = stream.ToArray();
            return SteamRemoteStorage.FileWrite(FILE_NAME, arr_bytes, arr_bytes.Length);
        }
        catch (Exception e)
        {
            Debug.Log("Cloud save failed :" + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Returns the copy to keep: the local one when forceLocal or when there is no cloud copy yet (it
    /// is then written to the cloud), else the cloud copy. Returns null on failure.
    /// </summary>
    public static cs_SaveGameData Synchronize(cs_SaveGameData local, bool forceLocal)
    {
        if (forceLocal || !SteamRemoteStorage.FileExists(FILE_NAME))
        {
            return Write(local) ? local : null;
        }

        try
        {
            byte[] arr_bytes = new byte[SteamRemoteStorage.GetFileSize(FILE_NAME)];
            int int_read = SteamRemoteStorage.FileRead(FILE_NAME, arr_bytes, arr_bytes.Length);
            BinaryFormatter bf = new BinaryFormatter();
            // Only the save type may be created, as for the local file.
            bf.Binder = new cs_LocalSave.SaveDataBinder(typeof(cs_SaveGameData));
            return bf.Deserialize(new MemoryStream(arr_bytes, 0, int_read)) as cs_SaveGameData;
        }
        catch (Exception e)
        {
            Debug.Log("Cloud load failed :" + e.Message);
            return null;
        }
    }
}
