namespace JsonFx.Json
{
    /// <summary> Defines a method delegate used to write a custom object to JSON.</summary>
    /// <remarks>The object should manually write its JSON using the supplied JsonWriter.</remarks>
    public delegate void WriteDelegate<T>(JsonWriter writer, T value);
}
