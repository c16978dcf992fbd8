/*
 * Hooks a ListView's preview mouse-down so that pressing any mouse button on an item runs the
 * bound Command with that item's data context, before the ListView handles the click itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// 监听 ListView 的鼠标按下事件，获取被点击的 Item 对应的 ViewModel(数据上下文)。
	/// </summary>
	public class ListViewItemActivatedBehavior : Behavior<ListView>
	{
		/// <summary>
		/// Registered as a dependency property so Command can be data-bound; the default null makes
		/// clicks do nothing.
		/// </summary>
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command),
			typeof(ICommand), typeof(ListViewItemActivatedBehavior), new FrameworkPropertyMetadata(null));

		public static ICommand GetCommandProperty(DependencyObject obj)
		{
			return (ICommand)obj.GetValue(CommandProperty);
		}

		public static void SetCommandProperty(DependencyObject obj, ICommand value)
		{
			obj.SetValue(CommandProperty, value);
		}

		public ICommand Command
		{
			get => GetCommandProperty(this);
			set => SetCommandProperty(this, value);
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			this.AssociatedObject.PreviewMouseDown += this.OnPreviewMouseDown;
		}

		protected override void OnDetaching()
		{
			// Unsubscribing stops clicks on a detached ListView from running the command.
			this.AssociatedObject.PreviewMouseDown -= this.OnPreviewMouseDown;

			base.OnDetaching();
		}

		private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// ContainerFromElement walks up from the clicked element to its item container; clicks
			// outside any item give no ListViewItem and are ignored.
			if (!(ItemsControl.ContainerFromElement((ListView)sender, (DependencyObject)e.OriginalSource) is ListViewItem item)) return;
			var command = this.Command;
			if (command == null) return;
			var dataContext = item.DataContext;
			// The event is never marked handled, so normal selection still follows.
			if (!command.CanExecute(dataContext)) return;
			command.Execute(dataContext);
		}
	}
}
