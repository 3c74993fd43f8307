namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Kind of the token that starts at a position in PDF bytes, as PDFLexer classifies it.
    /// </summary>
    internal enum PDFTokenType
    {
        None,
        Invalid,
        Null,
        Boolean,
        Number,
        Name,
        String,
        Array,
        Dictionary,
        Comment,
        IndirectReference,
        ObjectStart,
        ObjectEnd,
        PostscriptFunction,
        Trailer
    }
}
