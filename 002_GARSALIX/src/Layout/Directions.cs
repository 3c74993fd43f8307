namespace Layout
{
    /// <summary>
    /// Which way the y axis runs where text is placed: the canvas runs top to bottom.
    /// </summary>
    internal enum VerticalDirection
    {
        TopToBottom,
        BottomToTop
    }

    /// <summary>
    /// Which way the x axis runs where text is placed.
    /// </summary>
    internal enum HorizontalDirection
    {
        LeftToRight,
        RightToLeft
    }
}
