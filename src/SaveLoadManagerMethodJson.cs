/*
 * Saves objects as JSON text through Unity's JsonUtility and reads them back into a caller-chosen
 * type. Both methods close the FileStream they are given.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class SaveLoadManagerMethodJson : ISaveLoadManagerMethod
{
    public void Save(object objectToSave, FileStream saveFile)
    {
        var json = JsonUtility.ToJson(objectToSave);
        
        // StreamWriter uses UTF-8 by default, which matches the UTF8 reader in Load.
        var writer = new StreamWriter(saveFile);
        writer.Write(json);
        // Closing the writer flushes the buffered JSON into the file.
        writer.Close();
        saveFile.Close();
        Debug.Log(objectToSave.GetType());

    }

    public object Load(System.Type objectType, FileStream saveFile)
    {
        var reader = new StreamReader(saveFile, Encoding.UTF8);
        string json = reader.ReadToEnd();
        Debug.Log(json);
        // FromJson builds a new instance of objectType from the text.
        var objectToLoad = JsonUtility.FromJson(json, objectType);

        reader.Close();
        saveFile.Close();
        return objectToLoad;
    }
}
