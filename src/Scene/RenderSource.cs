/*
 * Pairs a ViewPortRendering.ViewPortSource with a rectangle and raises PositionChanged whenever
 * that rectangle is replaced by a different value. Source is set only in the constructor.
 */
using System.Windows;

namespace CSM.Controls.Scene
{
    public class RenderSource : IRenderSource
    {
        public RenderSource(ViewPortRendering.ViewPortSource source, Rect position)
        {
            Source = source;
            _position = position;
        }

        public event System.EventHandler PositionChanged;

        public ViewPortRendering.ViewPortSource Source
        {
            get; private set;
        }

        public Rect Position
        {
            get
            {
                return _position;
            }
            set
            {
                // Assigning an equal Rect returns early, so listeners hear only real changes, and
                // the constructor's initial value never raises the event.
                if (_position == value)
                {
                    return;
                }

                _position = value;

                if (PositionChanged != null)
                {
                    PositionChanged(this, System.EventArgs.Empty);
                }
            }
        }

        private Rect _position;
    }
}
