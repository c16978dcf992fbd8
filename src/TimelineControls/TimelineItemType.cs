namespace CSM.Controls.TimelineControls
{
    /// <summary>
    /// The recording tracks a TimelineItemsControl draws as bands.
    /// </summary>
    public enum TimelineItemType
    {
        ExternalData,
        Audio,
        Video,
        Motion,
        Vca,
        EventHighlighting,
    }

    /// <summary>
    /// Where a TimelineItemsControl shows its tooltip.
    /// </summary>
    public enum TimelineTooltipAppearanceMode
    {
        /// <summary>Anywhere on the track, with a preview image.</summary>
        Anywhere,

        /// <summary>Only over bookmarks, with a preview image.</summary>
        BookmarksOnly,

        /// <summary>Only over bookmarks, without a preview image.</summary>
        BookmarksOnlyNoPreview,
    }
}
