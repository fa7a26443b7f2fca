namespace JsonFx.Json
{
    using System;
    using System.IO;

    /// <summary>
    /// Defines the interface to a data reader
    /// </summary>
    /// <remarks>
    /// Implementations of IDataReader should be thread safe.
    /// </remarks>
    public interface IDataReader
    {
        #region Properties

        /// <summary>
        /// Gets the content type this reader understands
        /// </summary>
        string ContentType
        {
            // Implementations are expected to be thread safe, so this getter and Deserialize may
            // run concurrently; keep per-call state in locals.
            get;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Deserializes data from TextReader to native .NET objects
        /// </summary>
        /// <param name="input">the source for serialized content</param>
        /// <param name="data">expected type of the serialized content, may be ignored</param>
        object Deserialize(TextReader input, Type data);

        #endregion Methods
    }
}
