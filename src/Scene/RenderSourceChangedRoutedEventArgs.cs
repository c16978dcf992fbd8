/*
 * Wraps a ViewPortSource in routed event data so that handlers of a render-source change can read
 * the new source.
 */
using System.Windows;

using ViewPortRendering;


namespace CSM.Controls.Scene
{
	public class RenderSourceChangedRoutedEventArgs : RoutedEventArgs
	{
		public RenderSourceChangedRoutedEventArgs(RoutedEvent routedEvent, object source,
			ViewPortSource renderSource) : base(routedEvent, source)
		{
			RenderSource = renderSource;
		}

		public ViewPortSource RenderSource { get; set; }
	}
}
