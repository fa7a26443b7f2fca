namespace JsonFx.Json
{
    /// <summary>
    /// Defines the interface to a data reader provider, which is used by callers to retrieve the most suitable data reader for a content type.
    /// </summary>
    public interface IDataReaderProvider
    {
        #region Methods

        /// <summary> Finds a DataReader for the specified content type.</summary>
        /// <param name="contentTypeHeader">requested content-type.</param>
        /// <returns>A ready-to-use DataReader, or null if none is suitable.</returns>
        IDataReader Find(string contentTypeHeader);

        #endregion Methods
    }
}
