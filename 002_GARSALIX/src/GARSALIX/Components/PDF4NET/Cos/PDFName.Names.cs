namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Names the files use as PDFName.X: each is the key or name value with its leading slash.
    /// </summary>
    public partial class PDFName
    {
        internal const string AA = "/AA";
        internal const string ArtBox = "/ArtBox";
        internal const string BaseFont = "/BaseFont";
        internal const string BleedBox = "/BleedBox";
        internal const string CollectionItem = "/CollectionItem";
        internal const string Contents = "/Contents";
        internal const string Count = "/Count";
        internal const string CropBox = "/CropBox";
        internal const string Encoding = "/Encoding";
        internal const string Font = "/Font";
        internal const string Helvetica = "/Helvetica";
        internal const string Kids = "/Kids";
        internal const string MediaBox = "/MediaBox";
        internal const string PDF4NET_Type = "/PDF4NET:Type";
        internal const string PDF4NET_Unanalysed = "/PDF4NET:Unanalysed";
        internal const string Page = "/Page";
        internal const string PageEnvelope = "/PageEnvelope";
        internal const string Pages = "/Pages";
        internal const string Parent = "/Parent";
        internal const string Resources = "/Resources";
        internal const string Rotate = "/Rotate";
        internal const string Subtype = "/Subtype";
        internal const string TrimBox = "/TrimBox";
        internal const string Type = "/Type";
        internal const string Type1 = "/Type1";
        internal const string WinAnsiEncoding = "/WinAnsiEncoding";
    }
}
