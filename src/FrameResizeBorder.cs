/*
 * A WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace CSM.Controls
{
	public partial class FrameResizeBorder : UserControl
	{
		public FrameResizeBorder()
		{
			InitializeComponent();
		}
	}
}
