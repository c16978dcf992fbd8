/*
 * Static entry point for modal message boxes. Every public overload fills in defaults and funnels
 * into the private Show, which builds a MessageBoxViewModel, shows it in a Dialog with a
 * MessageBoxView, and returns the view model's Result. Overloads with an out prompt parameter ask
 * for a text answer and hand back what was entered.
 */
using System;
using System.Windows;
using CSM.Common.Properties;

namespace CSM.Controls
{
    public static class MessageBox
    {
        /// <summary>
        /// Holder whose presence tells the core Show to request a prompt, and through which the
        /// entered text reaches the out parameter.
        /// </summary>
        private class PromptHandler
        {
            public string Prompt { get; set; }
        }

        public static MessageBoxResult Show(object owner, string message, string caption, MessageBoxButton buttons,
            MessageBoxImage image, string description = null)
        {
            // Passing a null holder means no prompt is requested.
            return Show(owner, message, caption, buttons, image, description, null);
        }

        public static MessageBoxResult Show(object owner, string message, string caption, MessageBoxButton buttons,
            MessageBoxImage image, string description, out string prompt)
        {
            var promptHandler = new PromptHandler();
            MessageBoxResult result = Show(owner, message, caption, buttons, image, description, promptHandler);

            prompt = promptHandler.Prompt;
            return result;
        }

        public static MessageBoxResult Show(object owner, string message, string caption,
            MessageBoxButton buttons, MessageBoxImage image, out string prompt)
        {
            return Show(owner, message, caption, buttons, image, null, out prompt);
        }

        public static MessageBoxResult Show(object owner, string message)
        {
            return Show(owner, message, String.Empty, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(object owner, string message, string caption)
        {
            return Show(owner, message, caption, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(object owner, string message, string caption, MessageBoxButton buttons)
        {
            return Show(owner, message, caption, buttons, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(object owner, string message, string caption,
            MessageBoxButton buttons, out string prompt)
        {
            return Show(owner, message, caption, buttons, MessageBoxImage.None, out prompt);
        }

        public static void ShowError(object owner, string error)
        {
            // Uses the localized error caption with an OK button and the error image.
            Show(owner, error, Resources.STR_SeverityLevel_Error, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowError(object owner, Exception exception)
        {
            // Only the exception's Message is shown; inner exceptions and the stack trace are not.
            ShowError(owner, exception.Message);
        }

        private static MessageBoxResult Show(object owner, string message, string caption, MessageBoxButton buttons,
            MessageBoxImage image, string description, PromptHandler promptHandler)
        {
            // IsPromptRequired comes from whether a holder was supplied, so the view knows to
            // collect input.
            var model = new MessageBoxViewModel
            {
                Title = caption,
                Image = image,
                Message = message,
                Description = description,
                Buttons = buttons,
                IsPromptRequired = promptHandler != null
            };

            var dialog = new Dialog(owner, new MessageBoxView(), model);

            dialog.ShowDialog();

            // Result and Prompt are read from the view model after ShowDialog returns.
            if (promptHandler != null)
            {
                promptHandler.Prompt = model.Prompt;
            }

            return model.Result;
        }
    }
}
