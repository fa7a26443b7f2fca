namespace JsonFx.Json
{
    /// <summary>
    /// Provides method for complete control over JSON generation for a type.
    /// </summary>
    public interface IJsonSerializable
    {
        #region Methods

        /// <summary>
        /// Deserializes JSON values into a property instance.
        /// </summary>
        /// <param name="reader"></param>
        void ReadJson(JsonReader reader);

        /// <summary>
        /// Writes JSON equivalent of a property instance.
        /// </summary>
        /// <param name="writer"></param>
        void WriteJson(JsonWriter writer);

        #endregion Methods
    }
}
