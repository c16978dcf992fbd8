using System;
using System.Windows;
using ViewPortRendering;

namespace CSM.Controls.Scene
{
    /// <summary>
    /// A video source placed in the scene, as the renderer draws it.
    /// </summary>
    public interface IRenderSource
    {
        ViewPortSource Source { get; }

        /// <summary>The viewport's rectangle in normalised scene units.</summary>
        Rect Position { get; }

        event EventHandler PositionChanged;
    }
}
