namespace JsonFx.Json
{
    #region Namespaces


    #endregion Namespaces

    /// <summary>
    /// Defines the interface to a data writer provider, which is used by callers to retrieve the most suitable data writer for their needs.
    /// </summary>
    /// <remarks>
    /// Implementations of IDataWriterProvider should be thread safe.
    /// </remarks>
    public interface IDataWriterProvider
    {
        #region Properties

        /// <summary>
        /// Gets the default data writer.
        /// </summary>
        IDataWriter DefaultDataWriter
        {
            // Both Find overloads may return null, so callers need this as a fallback. Because
            // providers are meant to be thread safe, the writer returned here may be shared across
            // threads.
            get;
        }

        #endregion Properties

        #region Methods

        /// <summary> Finds a DataWriter for the specified file extension.</summary>
        /// <param name="extension">File Extension.</param>
        /// <returns>A ready-to-use DataWriter, or null if none is suitable.</returns>
        IDataWriter Find(string extension);

        /// <summary> Finds a DataWriter for the specified accepted and requested content types.</summary>
        /// <param name="acceptHeader">single or comma-delimited list of accepted types.</param>
        /// <param name="contentTypeHeader">requested content-type.</param>
        /// <returns>A ready-to-use DataWriter, or null if none is suitable.</returns>
        IDataWriter Find(string acceptHeader, string contentTypeHeader);

        #endregion Methods
    }
}
