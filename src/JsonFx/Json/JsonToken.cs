namespace JsonFx.Json
{
    /// <summary>
    /// JSON token
    /// </summary>
    internal enum JsonToken
    {
        // graph tokens
        End,

        // value tokens
        Undefined,

        /// <summary>
        /// Undefined, NaN and the two infinities go beyond strict JSON, which has only null, true,
        /// false, numbers and strings.
        /// </summary>
        Null,
        False,
        True,
        NaN,
        PositiveInfinity,
        NegativeInfinity,
        Number,
        String,

        // punctuator tokens
        ArrayStart,

        ArrayEnd,

        ObjectStart,

        ObjectEnd,

        NameDelim,

        ValueDelim,

        // identifier tokens
        UnquotedName
    }
}
