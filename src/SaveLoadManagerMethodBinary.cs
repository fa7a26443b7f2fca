using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveLoadManagerMethodBinary : ISaveLoadManagerMethod
{
    public void Save(object objectToSave, FileStream saveFile)
    {
        BinaryFormatter binaryWriter = new BinaryFormatter();
        binaryWriter.Serialize(saveFile, objectToSave);
        saveFile.Close();
    }
    
    public object Load(System.Type objectType, FileStream saveFile)
    {
        BinaryFormatter binaryReader = new BinaryFormatter();
        var objectToLoad = binaryReader.Deserialize(saveFile);
        saveFile.Close();
        
        return objectToLoad;
    }
}
