/*
 * Stores and restores save objects with BinaryFormatter. Save writes straight into the given file
 * stream. Load deserializes through SaveLoadManagerBinder, which accepts only the type graph
 * reachable from the requested type. Both methods close the stream they are given, so the caller
 * hands over an open FileStream and must not use it afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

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
        // The binder is attached before Deserialize runs, so every type name read from the file is
        // resolved through BindToType.
        binaryReader.Binder = new SaveLoadManagerBinder(objectType);
        var objectToLoad = binaryReader.Deserialize(saveFile);
        saveFile.Close();
        
        return objectToLoad;
    }
}

/// <summary>
/// 二进制存档只允许 Load 要求的类型及其字段（含数组元素、泛型参数）的类型，其它类型抛出 SerializationException。
/// 按去掉程序集部分的类型名比较，存档里的泛型参数写的是 mscorlib
/// </summary>
public class SaveLoadManagerBinder : SerializationBinder
{
    private readonly Dictionary<string, System.Type> allowed = new Dictionary<string, System.Type>();

    public SaveLoadManagerBinder(System.Type objectType)
    {
        Allow(objectType);
    }

    private void Allow(System.Type type)
    {
        // Skipping names already recorded ends the recursion for self-referencing or cyclic field
        // types, for example a node type with a field of its own type.
        if (type == null || type.FullName == null || allowed.ContainsKey(TypeName(type.FullName)))
            return;
        allowed.Add(TypeName(type.FullName), type);
        if (type.IsArray)
            Allow(type.GetElementType());
        foreach (var argument in type.GetGenericArguments())
            Allow(argument);
        // Walks the base chain with DeclaredOnly, so private fields of base classes are visited
        // too; GetFields on the derived type alone would leave them out.
        for (var t = type; t != null; t = t.BaseType)
        {
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                Allow(field.FieldType);
        }
    }

    public override System.Type BindToType(string assemblyName, string typeName)
    {
        System.Type type;
        // Both sides are normalized with TypeName, so matching ignores which assembly each name
        // points to.
        if (allowed.TryGetValue(TypeName(typeName), out type))
            return type;
        throw new SerializationException("Unexpected type in save file: " + typeName);
    }

    private static string TypeName(string fullName)
    {
        // Removes every comma run that contains no brackets. For example
        // "System.Collections.Generic.List`1[[System.Int32, mscorlib, ...]]" becomes
        // "System.Collections.Generic.List`1[[System.Int32]]".
        return Regex.Replace(fullName, @",[^\[\]]*", "");
    }
}
