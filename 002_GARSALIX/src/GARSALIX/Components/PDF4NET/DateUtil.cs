using System;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// The date helper under the name the annotations call it by.
    /// </summary>
    internal static class DateUtil
    {
        /// <summary>A PDF date string ("D:YYYYMMDDHHmmSS+HH'mm'") as a local time; DateTime.MinValue if it does not parse.</summary>
        internal static DateTime GetNetDate(string date)
        {
            return PdfTextHelper.ParsePdfDate(date);
        }
    }
}
