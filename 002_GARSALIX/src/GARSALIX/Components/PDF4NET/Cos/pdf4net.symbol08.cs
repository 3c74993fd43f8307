namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Kind of the token that starts at a position in PDF bytes, as pdf4net_symbol09 classifies it.
    /// </summary>
    internal enum pdf4net_symbol08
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
