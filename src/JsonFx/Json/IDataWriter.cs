namespace JsonFx.Json
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Defines the interface to a data writer
    /// </summary>
    public interface IDataWriter
    {
        #region Properties

        /// <summary>
        /// Gets the encoding of the content in the TextWriter
        /// </summary>
        Encoding ContentEncoding
        {
            // The TextWriter reaches Serialize already open, so this property only reports the
            // encoding; this interface cannot apply it.
            get;
        }

        /// <summary>
        /// Gets the content type of the data written by this writer
        /// </summary>
        string ContentType
        {
            get;
        }

        /// <summary>
        /// Gets the file extension of the filename for the data written by this writer
        /// </summary>
        string FileExtension
        {
            // This is the value IDataWriterProvider.Find(extension) is documented to look up, so
            // it should stay stable.
            get;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Serializes an object and sends it to a TextWriter
        /// </summary>
        void Serialize(TextWriter output, object data);

        #endregion Methods
    }
}
