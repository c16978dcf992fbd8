namespace CSM.Controls.Behaviors
{
    /// <summary>
    /// The edge or corner an element resizes its window from. The values are the Win32 WMSZ_*
    /// codes, which ResizeWindowBehavior adds to SC_SIZE.
    /// </summary>
    public enum ResizeDirection
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 3,
        TopLeft = 4,
        TopRight = 5,
        Bottom = 6,
        BottomLeft = 7,
        BottomRight = 8,
    }
}
