using System.Windows.Input;

namespace CSM.Common.Extensions
{
    public static class CommandExtensions
    {
        /// <summary>
        /// Executes the command if it is set and can execute with the parameter.
        /// </summary>
        public static void SafeExecute(this ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
