using System.Windows;
using System.Windows.Data;

namespace CSM.Controls
{
    /// <summary>
    /// Helper class to manage notifications to views about whether they are visible
    /// 
    /// To use this, just insert this code where the view gets embedded inline
    ///          <ContentControl Content="{Binding}" Controls:ViewStateHelper.NotifyVisibility="True"/>
    /// </summary>
    public class ViewStateHelper
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property to determine whether a view's context
        /// will be told whether it is visible by implementing the
        /// IViewStateSink interface
        /// </summary>
        public static readonly DependencyProperty NotifyVisibilityProperty =
            DependencyProperty.RegisterAttached("NotifyVisibility", typeof(bool), typeof(ViewStateHelper),
            new PropertyMetadata(false, OnNotifyVisibilityChanged));

        /// <summary>
        /// The actual data context of the view model
        /// </summary>
        public static readonly DependencyProperty ActualDataContextProperty =
            DependencyProperty.RegisterAttached("ActualDataContext", typeof(object), typeof(ViewStateHelper),
            new PropertyMetadata(null, OnActualDataContextChanged));
        #endregion

        /// <summary>
        /// The flag defaults to false, so views are not tracked unless they opt in.
        /// </summary>
        public static bool GetNotifyVisibility(DependencyObject d)
        {
            return (bool)d.GetValue(NotifyVisibilityProperty);
        }

        public static void SetNotifyVisibility(DependencyObject d, bool value)
        {
            d.SetValue(NotifyVisibilityProperty, value);
        }

        #region Helper methods

        /// <summary>
        /// Bind the ActualDataContext to the DataContext of the specified frameworkElement
        /// </summary>
        /// <param name="element"></param>
        private static void BindActualDataContext(FrameworkElement element)
        {
            // DataContext raises no per-element change event, so it is bound one way into
            // ActualDataContext, whose change callback then sees both the old and the new model.
            Binding binding = new Binding
            {
                Path = new PropertyPath(FrameworkElement.DataContextProperty),
                Source = element,
                Mode = BindingMode.OneWay
            };
            element.SetBinding(ActualDataContextProperty, binding);
        }

        /// <summary>
        /// Clear the binding of the ActualDataContext property
        /// </summary>
        /// <param name="element"></param>
        private static void ClearActualDataContextBinding(FrameworkElement element)
        {
            BindingOperations.ClearBinding(element, ActualDataContextProperty);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Called when NotifyVisibility changes
        /// </summary>
        private static void OnNotifyVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws for anything that is not a FrameworkElement, so the flag only works
            // on framework elements.
            FrameworkElement element = (FrameworkElement)d;
            bool notify = (bool)e.NewValue;
            if (notify)
            {
                // Setting the flag to true twice in a row would subscribe the handlers twice,
                // since the callback runs only on a real value change; false removes one
                // subscription each.
                element.Loaded += OnElementLoaded;
                element.Unloaded += OnElementUnloaded;
                element.IsVisibleChanged += OnElementIsVisibleChanged;
                BindActualDataContext(element);
            }
            else
            {
                // Unhook events and clear the data context binding
                element.Loaded -= OnElementLoaded;
                // Removing a handler that was never added does nothing, so clearing the flag is
                // harmless on any element.
                element.Unloaded -= OnElementUnloaded;
                element.IsVisibleChanged -= OnElementIsVisibleChanged;
                ClearActualDataContextBinding(element);
            }
        }

        private static void OnElementLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;

            // The data context should be our view model
            IViewStateSink sink = fe.DataContext as IViewStateSink;

            // A view that loads hidden is not reported here; IsVisibleChanged reports it when it
            // appears.
            if (sink != null && fe.IsVisible)
            {
                // Set the view as shown if control is visible
                sink.SetViewShown(true);
            }
        }

        private static void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            IViewStateSink sink = fe.DataContext as IViewStateSink;

            // Only a view that was visible at unload is reported closed, so a view already
            // reported hidden through IsVisibleChanged is not told twice.
            if (sink != null && fe.IsVisible)
            {
                // Set the view as closed if control is visible
                sink.SetViewShown(false);
            }
        }

        private static void OnActualDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)d;

            // Data context changes that arrive before load or while hidden are ignored; the Loaded
            // handler and the visibility handler report the state once the view is both loaded and
            // visible.
            if (!fe.IsLoaded || !fe.IsVisible)
            {
                return;
            }

            // The old model is told it is closed before the new one is told it is shown, so two
            // models never both believe they own the view.
            IViewStateSink oldSink = e.OldValue as IViewStateSink;

            if (oldSink != null)
            {
                // Set the old view model as closed
                oldSink.SetViewShown(false);
            }

            IViewStateSink newSink = e.NewValue as IViewStateSink;

            if (newSink != null)
            {
                // Set the new view model as shown
                newSink.SetViewShown(true);
            }
        }

        private static void OnElementIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;

            // A view that starts hidden can raise IsVisibleChanged before Loaded; reporting then
            // could tell the model it is shown before Loaded runs, so those changes are dropped.
            if (!fe.IsLoaded)
            {
                // This event can be called before the Loaded event if the view is not initially visible
                return;
            }

            // Data models that do not implement IViewStateSink are skipped, as they are in every
            // handler.
            IViewStateSink sink = fe.DataContext as IViewStateSink;

            if (sink == null)
            {
                return;
            }

            // New value is whether the view is being shown, or hidden
            sink.SetViewShown((bool)e.NewValue);
        }

        #endregion

        /// <summary>
        /// Returns "null" for a null object, otherwise the short type name without namespace.
        /// </summary>
        private static string GetType(object obj)
        {
            if (obj == null)
            {
                return "null";
            }

            return obj.GetType().Name;
        }
    }

    /// <summary>
    /// Implemented by view models that want to know whether their view is shown
    /// </summary>
    public interface IViewStateSink
    {
        /// <summary>
        /// Called when the view has been shown or hidden
        /// </summary>
        /// <param name="shown"></param>
        void SetViewShown(bool shown);
    }
}
