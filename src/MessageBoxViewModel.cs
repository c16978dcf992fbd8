/*
 * View model for a message dialog. Buttons decides which button groups are visible, and each
 * button runs ButtonCommand with its MessageBoxResult as the parameter. Initialize reads Image, so
 * Image must be set before it runs. OnClose overwrites Result with a default chosen from Buttons.
 */
using CSM.Common.Properties;
using CSM.Shared.Extensions;
using Microsoft.TeamFoundation.MVVM;
using System;
using System.Windows;
using System.Windows.Input;

namespace CSM.Controls
{
    public class MessageBoxViewModel : DialogViewModel
    {
        public MessageBoxViewModel()
        {
            ButtonCommand = new RelayCommand(ExecuteButtonCommand, CanExecuteButtonCommand);
        }

        public MessageBoxImage Image { get; set; }

        public string Message { get; set; }

        public MessageBoxButton Buttons { get; set; }

        public string PromptTitle { get; set; }

        public bool IsPromptRequired { get; set; }

        private string _prompt;
        public string Prompt
        {
            get { return _prompt; }
            set
            {
                if (SetProperty(ref _prompt, value))
                {
                    // Makes WPF query CanExecuteButtonCommand again, so whether OK or Yes is
                    // enabled follows the prompt text as it is typed.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public MessageBoxResult Result { get; set; }

        public bool IsOkVisible
        {
            get { return Buttons == MessageBoxButton.OK || Buttons == MessageBoxButton.OKCancel; }
        }

        public string YesButtonTitle { get; set; } = Resources.STR_Yes;

        public string NoButtonTitle { get; set; } = Resources.STR_No;

        public bool IsYesNoVisible
        {
            get { return Buttons == MessageBoxButton.YesNo || Buttons == MessageBoxButton.YesNoCancel; }
        }

        public bool IsCancelVisible
        {
            get { return Buttons == MessageBoxButton.OKCancel || Buttons == MessageBoxButton.YesNoCancel; }
        }

        public ICommand ButtonCommand { get; }

        public override void Initialize()
        {
            base.Initialize();

            // An image missing from the severity table yields Info, which then picks the icon and
            // title colour.
            CentralServer.Severity severity = MessageBoxImageSeverities.GetSeverity(Image);
            Icon = SeverityIcons.GetIcon(severity);
            TitleBackgroundColor = SeverityBrushes.GetColor(severity);
        }

        protected override FrameworkElement CreateDefaultView()
        {
            return new MessageBoxView();
        }

        protected override void OnClose()
        {
            Result = GetCloseResult();

            base.OnClose();
        }

        private bool CanExecuteButtonCommand(object obj)
        {
            // The parameter is read only when a prompt is required.
            if (!IsPromptRequired) return true; // Do not care about other stuff

            MessageBoxResult result = (MessageBoxResult)obj;
            // && binds tighter than ||, so any result other than OK or Yes is always allowed,
            // while OK and Yes need a non-empty Prompt; with Prompt "" Cancel stays enabled and OK
            // is disabled.
            return result != MessageBoxResult.OK && 
                   result != MessageBoxResult.Yes ||
                   !string.IsNullOrEmpty(Prompt);
        }

        private void ExecuteButtonCommand(object obj)
        {
            Result = (MessageBoxResult)obj;
            // DialogResult is true only for OK or Yes.
            DialogResult = GetDialogResult(Result);
        }

        /// <summary>
        /// OK gives OK, YesNo gives No, and both buttons sets with Cancel give Cancel.
        /// </summary>
        private MessageBoxResult GetCloseResult()
        {
            switch (Buttons)
            {
                case MessageBoxButton.OK:
                    return MessageBoxResult.OK;
                case MessageBoxButton.YesNo:
                    return MessageBoxResult.No;
                case MessageBoxButton.OKCancel:
                case MessageBoxButton.YesNoCancel:
                    return MessageBoxResult.Cancel;
                default:
                    // Reached only for a Buttons value outside the four handled ones.
                    throw new NotImplementedException();
            }
        }

        private bool GetDialogResult(MessageBoxResult result)
        {
            return result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
        }
    }
}
