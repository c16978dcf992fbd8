namespace CSM.Controls
{
    /// <summary>
    /// An entry of the popup of a MaskedTextBoxWithOptionsPopup.
    /// </summary>
    public interface IMaskedItem
    {
        /// <summary>The name shown in the popup.</summary>
        string Name { get; }

        /// <summary>The text inserted at the caret when the entry is picked.</summary>
        string MaskPart { get; }

        string Id { get; }
    }
}
