/*
 * Makes a button act when the left button goes down rather than when it is released. The preview
 * press handler passes the sender to each invoker in a static list in turn. The first invoker that
 * accepts the sender's type and reports success marks the press handled. Buttons are invoked at
 * once. Toggle buttons either toggle and run their command or, with CheckedWhenPressed, stay
 * checked only while held, unchecked by a helper that holds mouse capture until release or capture
 * loss.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using CSM.Controls.Extensions;

namespace CSM.Controls.Behaviors
{
    public class PushButtonBehavior : Behavior<ButtonBase>
    {
        public static readonly DependencyProperty CheckedWhenPressedProperty =
            DependencyProperty.Register(nameof(CheckedWhenPressed), typeof(bool), typeof(PushButtonBehavior),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Shared by all instances and filled once by the static constructor; its order decides
        /// which invoker gets a sender first. A ButtonBase that is neither a Button nor a
        /// ToggleButton matches no invoker, so its press is left unhandled and behaves as it would
        /// without this behavior.
        /// </summary>
        private static readonly List<IInvoker> InvokerList;

        static PushButtonBehavior()
        {
            InvokerList = new List<IInvoker>();
            InvokerList.Add(new ButtonInvoker());
            InvokerList.Add(new ToggleButtonInvoker());
        }

        public static bool GetCheckedWhenPressed(DependencyObject obj)
        {
            return (bool)obj.GetValue(CheckedWhenPressedProperty);
        }

        public static void SetCheckedWhenPressed(DependencyObject obj, bool value)
        {
            obj.SetValue(CheckedWhenPressedProperty, value);
        }

        public bool CheckedWhenPressed
        {
            get => GetCheckedWhenPressed(this);
            set => SetCheckedWhenPressed(this, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseDown += OnPreviewMouseDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseDown -= OnPreviewMouseDown;

            base.OnDetaching();
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button presses a button, as without this behavior.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            if (!((ButtonBase)sender).IsEnabled)
            {
                return;
            }

            foreach (var invoker in InvokerList)
            {
                if (invoker.Invoke(this, sender))
                {
                    // Marking the press handled keeps the button's own press handling from also
                    // acting on it.
                    e.Handled = true;
                    break;
                }
            }
        }

        private interface IInvoker
        {
            bool Invoke(PushButtonBehavior behavior, object sender);
        }

        /// <summary>
        /// Adapts an untyped sender: a sender not of type T yields false, so the next invoker is
        /// tried.
        /// </summary>
        private abstract class Invoker<T> : IInvoker where T : class
        {
            public bool Invoke(PushButtonBehavior behavior, object sender)
            {
                return sender is T typedSender && Invoke(behavior, typedSender);
            }

            protected abstract bool Invoke(PushButtonBehavior behavior, T sender);
        }

        private class ButtonInvoker : Invoker<Button>
        {
            protected override bool Invoke(PushButtonBehavior behavior, Button sender)
            {
                return sender.Invoke();
            }
        }

        private class ToggleButtonInvoker : Invoker<ToggleButton>
        {
            /// <summary>
            /// Keeps a pressed toggle button checked until the mouse is released. It captures the
            /// mouse and stays reachable only through the two handlers it subscribes on the button.
            /// </summary>
            private class UncheckOnMouseRelease
            {
                public static void Add(ToggleButton button)
                {
                    // Object of this type will be garbage-collected after MouseCapture is released.
                    new UncheckOnMouseRelease(button);
                }

                private UncheckOnMouseRelease(ToggleButton button)
                {
                    // Without capture the release could happen over another element and never
                    // reach this button, so nothing is hooked and the button is unchecked at once.
                    if (!Mouse.Capture(button))
                    {
                        button.IsChecked = false;
                        return;
                    }

                    button.LostMouseCapture += OnLostMouseCapture;
                    button.PreviewMouseUp += OnMouseUp;
                }

                /// <summary>
                /// Handlers are removed before capture is released, so the LostMouseCapture raised
                /// by Mouse.Capture(null) does not run this a second time. On the capture-loss path
                /// the capture is already gone, and the release is skipped.
                /// </summary>
                private void UncheckAndDispose(ToggleButton button)
                {
                    button.IsChecked = false;
                    button.LostMouseCapture -= OnLostMouseCapture;
                    button.PreviewMouseUp -= OnMouseUp;

                    // If we still captured the mouse, then release it.
                    if (Mouse.Captured == button)
                    {
                        Mouse.Capture(null);
                    }
                }

                private void OnLostMouseCapture(object sender, MouseEventArgs e)
                {
                    UncheckAndDispose((ToggleButton)sender);
                }

                private void OnMouseUp(object sender, MouseButtonEventArgs e)
                {
                    UncheckAndDispose((ToggleButton)sender);
                    // Marking the release handled keeps it from reaching the button as an ordinary
                    // release.
                    e.Handled = true;
                }
            }

            /// <summary>
            /// With CheckedWhenPressed, the button is checked and the command is not run. Otherwise
            /// the button toggles through the automation pattern and then runs Command with
            /// CommandParameter.
            /// </summary>
            protected override bool Invoke(PushButtonBehavior behavior, ToggleButton sender)
            {
                if (behavior.CheckedWhenPressed)
                {
                    sender.IsChecked = true;
                    UncheckOnMouseRelease.Add(sender);
                    return true;
                }

                if (!Toggle(sender))
                {
                    return false;
                }

                if (sender.Command != null)
                {
                    sender.Command.Execute(sender.CommandParameter);
                }

                return true;
            }

            private static bool Toggle(ToggleButton button)
            {
                // Advances the checked state through the button's automation peer. With no toggle
                // pattern, the invoker reports failure and the press is left unhandled.
                var pattern = (IToggleProvider)new ToggleButtonAutomationPeer(button)
                    .GetPattern(PatternInterface.Toggle);
                if (pattern == null)
                {
                    return false;
                }

                pattern.Toggle();
                return true;
            }
        }
    }
}
