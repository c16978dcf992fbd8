namespace CSM.Controls
{
    /// <summary>
    /// The edge of its target that an element sits on.
    /// </summary>
    public enum Alignment
    {
        Left,
        Right,
        Top,
        Bottom,
    }
}
