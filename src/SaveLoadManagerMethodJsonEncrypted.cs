/*
 * Saves objects as JSON that is encrypted into the file, and loads them by decrypting into memory
 * before parsing. The using blocks dispose the writer, the reader and the buffer. Both methods
 * close saveFile.
 */
using System.IO;
using UnityEngine;
using System.Security.Cryptography;

public class SaveLoadManagerMethodJsonEncrypted : SaveLoadManagerEncrypter, ISaveLoadManagerMethod
{
    public void Save(object objectToSave, FileStream saveFile)
    {
        var json = JsonUtility.ToJson(objectToSave);
        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (StreamWriter writer = new StreamWriter(memoryStream))
            {
                writer.Write(json);
                // Flush pushes the writer's buffered characters into memoryStream; without it
                // Encrypt could read an empty or partial buffer.
                writer.Flush();
                memoryStream.Position = 0;
                
                Encrypt(memoryStream, saveFile , Key);
            }
        }
        saveFile.Close();
    }

    public object Load(System.Type objectType, FileStream saveFile)
    {
        object objectToLoad = null;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            // The reader is created before Decrypt fills the buffer, but it reads nothing until
            // after the rewind below.
            using (StreamReader reader = new StreamReader(memoryStream))
            {
                try
                {
                    Decrypt(saveFile, memoryStream, Key);
                }
                catch (CryptographicException e)
                {
                    Debug.LogError("[MMSaveLoadManager] Encryption key error: " + e.Message);
                    // Returning inside the using blocks still disposes the reader and buffer; the
                    // caller receives null for a key error.
                    return null;
                }

                // Rewinds to the start of the decrypted text so ReadToEnd gets all of it.
                memoryStream.Position = 0;
                string json = reader.ReadToEnd();
                objectToLoad = JsonUtility.FromJson(json, objectType);
            }
        }
        saveFile.Close();
        return objectToLoad;
    }
}
