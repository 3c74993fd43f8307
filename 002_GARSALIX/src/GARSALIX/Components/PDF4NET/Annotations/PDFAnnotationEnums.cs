using System;

namespace GARSALIX.Components.PDF4NET.Annotations
{
    /// <summary>
    /// The kind of an annotation. The base class leaves it Unknown until a subclass sets it.
    /// </summary>
    public enum PDFAnnotationType
    {
        Unknown
    }

    /// <summary>
    /// The annotation flags (/F), bit positions as PDF defines them.
    /// </summary>
    [Flags]
    public enum PDFAnnotationFlags
    {
        None = 0,
        Invisible = 1,
        Hidden = 2,
        Print = 4,
        NoZoom = 8,
        NoRotate = 16,
        NoView = 32,
        ReadOnly = 64,
        Locked = 128,
        ToggleNoView = 256,
        LockedContents = 512
    }
}
