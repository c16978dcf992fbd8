using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

using Microsoft.TeamFoundation.MVVM;

namespace CSM.Controls
{
	/// <summary>
	/// Dialog view model provides means for view model to be hosted in a dialog
	/// When the view model gets hosted in a dialog either via ShowDialog method 
	/// or attached inside a dialog window, it will appear in a dialog window
	/// </summary>
	public class DialogViewModel : MVVM.ViewModel
	{
		public static void SetIsDialogWindow(Window target, bool value)
		{
			target.SetValue(IsDialogWindowProperty, value);
		}

		/// <summary>
		/// Identifies IsDialogWindow property
		/// Usage:
		///		attached to a dialog window in xaml		
		///		<Window ns:DialogViewModel.IsDialogWindow="True" />
		///		
		///		in code
		///		DialogViewModel.SetIsDialogWindow(window, true);
		/// </summary>
		public static readonly DependencyProperty IsDialogWindowProperty =
			DependencyProperty.RegisterAttached("IsDialogWindow",
				typeof(bool), typeof(DialogViewModel),
				new PropertyMetadata(IsDialogWindowChanged));

		/// <summary>
		/// Only a true value acts. The view model is read from DataContext when the window loads,
		/// so a DataContext assigned after this property is set is still picked up.
		/// </summary>
		private static void IsDialogWindowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if ((bool) e.NewValue == false)
				return;

			var window = d as Window;
			if (window == null)
				return;

			// Declared before it is assigned so the lambda can remove itself. Each setting to true
			// hooks Loaded for one run only.
			RoutedEventHandler onLoaded = null;
			onLoaded = (sender, eArgs) =>
			{
				// A DataContext that is not a DialogViewModel leaves DialogWindow unset.
				var viewModel = ((Window)sender).DataContext as DialogViewModel;
				if (viewModel != null)
					viewModel.DialogWindow = window;

				// remove the handler
				window.Loaded -= onLoaded;
			};
			window.Loaded += onLoaded;
		}

		public DialogViewModel()
		{
			// A type named SettingsViewModel gets the Name "DialogSettings". Replace removes
			// "ViewModel" wherever it occurs in the type name.
			Name = ("Dialog" + GetType().Name).Replace("ViewModel", "");

			ApplyDialogCommand = new RelayCommand(OnApplyCommand, CanApplyCommand);
			CloseDialogCommand = new RelayCommand(OnClose);
		}

		/// <summary>
		/// The size for the dialog to be
		/// If empty size, the dialog will autosize to its content
		/// </summary>
		public Size DialogSize { get; set; } = Size.Empty;

		public bool IsResizable { get; set; }

		/// <summary>
		/// Toggle for visibility of the title bar
		/// </summary>
		public bool ShowTitleBar { get; protected set; } = true;

		private Color? _titleBackgroundColor;
		public Color? TitleBackgroundColor
		{
			get => _titleBackgroundColor;
			set => SetProperty(ref _titleBackgroundColor, value);
		}

		/// <summary>
		/// Determines dialog result returned by ShowDialog
		/// </summary>
		private bool? _dialogResult;
		public bool? DialogResult
		{
			get => _dialogResult;
			set => SetProperty(ref _dialogResult, value);
		}

		/// <summary>
		/// Dialog Window object the dialog window view is hosted in
		/// </summary>
		public Window DialogWindow { get; private set; }

		/// <summary>
		/// Determines whether the Apply button is enabled
		/// Setting this property invalidates the binding for the button automatically 
		/// </summary>
		private bool _canAccept = true;
		public bool CanAccept
		{
			get => _canAccept;
			set
			{
				// Only a real change forces WPF to ask every command's CanExecute again, which
				// refreshes the apply button bound to CanApplyCommand.
				if (!SetProperty(ref _canAccept, value))
					return;

				CommandManager.InvalidateRequerySuggested();
			}
		}
		public ICommand ApplyDialogCommand { get; protected set; }

		private bool _canClose = true;
		public bool CanClose
		{
			get => _canClose;
			set => SetProperty(ref _canClose, value);
		}

		public ICommand CloseDialogCommand { get; protected set; }

		/// <summary>
		/// Creates the dialog window without showing it
		/// Use this function to create a dialog that is not modal.
		/// </summary>
		/// <param name="owner">Window owner. If none the owner is MainWindow</param>
		public Dialog CreateDialog(Object owner)
		{
			var dlg = new Dialog(owner, CreateDefaultView(), this);
			// A non-empty DialogSize switches the window to manual sizing. An empty one leaves the
			// sizing that Dialog sets untouched.
			if (DialogSize != Size.Empty)
			{
				dlg.SizeToContent = SizeToContent.Manual;
				dlg.Width = DialogSize.Width;
				dlg.Height = DialogSize.Height;
			}
			return dlg;
		}

		/// <summary>
		/// Shows the dialog.
		/// </summary>
		/// <param name="owner">Window owner. If none the owner is MainWindow</param>
		/// <returns></returns>
		public bool ShowDialog(Object owner)
		{
			var dlg = CreateDialog(owner);
			// A null dialog result counts as not accepted.
			return dlg.ShowDialog() == true;
		}

		public virtual void Initialize()
		{
			// derived class has to implement initialization logic
		}

		public virtual void Terminate()
		{
			// derived class has to implement termination logic
		}

		public virtual void Select()
		{
			// derived class has to implement selection logic
		}

		/// <summary>
		/// Derived types must override this, or CreateDialog and ShowDialog throw
		/// NotSupportedException.
		/// </summary>
		protected virtual FrameworkElement CreateDefaultView()
		{
			// derived class has to return default view implementation
			throw new NotSupportedException();
		}

		protected virtual void OnAccept()
		{
			DialogResult = true;
		}

		protected virtual void OnClose()
		{
			DialogResult = false;
		}

		private bool CanApplyCommand(object obj)
		{
			return CanAccept;
		}

		private void OnApplyCommand(object obj)
		{
			OnAccept();
		}
	}
}
