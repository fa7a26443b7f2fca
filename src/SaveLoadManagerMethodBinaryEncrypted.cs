/*
 * Saves objects as binary data passed through the inherited Encrypt, and loads them by running
 * Decrypt into a memory buffer before deserializing with the restricting binder. The whole payload
 * sits in memory between serialization and the file. Both methods close the FileStream they
 * receive.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Security.Cryptography;

public class SaveLoadManagerMethodBinaryEncrypted : SaveLoadManagerEncrypter, ISaveLoadManagerMethod
{
    public void Save(object objectToSave, FileStream saveFile)
    {
        BinaryFormatter binaryWriter = new BinaryFormatter();
        MemoryStream memoryStream = new MemoryStream();

        binaryWriter.Serialize(memoryStream, objectToSave);
        // Rewinds so Encrypt reads the serialized bytes from the start; at the end of the stream
        // it would find nothing to read.
        memoryStream.Position = 0;
        
        Encrypt(memoryStream, saveFile, Key);
        
        saveFile.Flush();

        memoryStream.Close();
        saveFile.Close();
    }

    public object Load(System.Type objectType, FileStream saveFile)
    {
        BinaryFormatter binaryReader = new BinaryFormatter();
        binaryReader.Binder = new SaveLoadManagerBinder(objectType);
        MemoryStream memoryStream = new MemoryStream();

        try
        {
            // Decrypt fills memoryStream with the plain binary data that is deserialized below.
            Decrypt(saveFile, memoryStream, Key);
        }
        catch (CryptographicException e)
        {
            Debug.LogError("[MMSaveLoadManager] Encryption key error: " + e.Message);
            // A CryptographicException from Decrypt is logged and turned into a null result, so
            // the caller must handle null as well as the loaded object.
            return null;
        }
        // Rewinds the decrypted buffer, because Decrypt leaves the position at its end.
        memoryStream.Position = 0;
        var objectToLoad = binaryReader.Deserialize(memoryStream);
        
        memoryStream.Close();
        saveFile.Close();
        return objectToLoad;
    }
}
