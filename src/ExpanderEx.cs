/*
 * Extends Expander with a command that runs on every expand and collapse, plus a flag for whether
 * expanding is allowed and a header icon template. OnExpanded and OnCollapsed first run the base
 * behaviour, then call OnIsExpandedChanged with true or false. That method executes
 * IsExpandedChangedCommand with the same bool as its parameter, but only when the command is set
 * and CanExecute agrees. This class only stores IsExpandEnabled and HeaderIcon and never reads
 * them itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CSM.Controls
{
    /// <summary>
    /// Раскрывающееся окно.
    /// </summary>
    /// <seealso cref="Expander" />
    public class ExpanderEx : Expander
    {
        /// <summary>
        /// Возможность изменения состояния окна.
        /// </summary>
        public static DependencyProperty IsExpandEnabledProperty =
            DependencyProperty.Register("IsExpandEnabled", typeof(bool), typeof(ExpanderEx),
                new FrameworkPropertyMetadata(defaultValue: true));

        /// <summary>
        /// Обработчик изменения состояния окна.
        /// </summary>
        public static DependencyProperty IsExpandChangedCommandProperty =
            DependencyProperty.Register("IsExpandedChangedCommand", typeof(ICommand), typeof(ExpanderEx),
                new FrameworkPropertyMetadata(propertyChangedCallback: null));

        /// <summary>
        /// Registered without metadata, so the template is null until it is set.
        /// </summary>
        public static readonly DependencyProperty HeaderIconProperty =
            DependencyProperty.Register(nameof(HeaderIcon), typeof(DataTemplate), typeof(ExpanderEx));

        static ExpanderEx() {
            // Makes a style keyed to ExpanderEx apply instead of the plain Expander style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpanderEx),
                new FrameworkPropertyMetadata(typeof(ExpanderEx)));
        }

        /// <summary>
        /// Возможность изменения состояния окна.
        /// </summary>
        public bool IsExpandEnabled
        {
            get { return (bool)GetValue(IsExpandEnabledProperty); }
            set { SetValue(IsExpandEnabledProperty, value); }
        }

        /// <summary>
        /// Команда обработки изменения состояния окна.
        /// </summary>
        public ICommand IsExpandedChangedCommand
        {
            // The property is registered as IsExpandedChangedCommand, the same as this wrapper, so
            // XAML and bindings use that name even though the field is called
            // IsExpandChangedCommandProperty.
            get { return (ICommand)GetValue(IsExpandChangedCommandProperty); }
            set { SetValue(IsExpandChangedCommandProperty, value); }
        }

        /// <summary>
        /// Иконка заголовка окна.
        /// </summary>
        public DataTemplate HeaderIcon
        {
            get { return (DataTemplate)GetValue(HeaderIconProperty); }
            set { SetValue(HeaderIconProperty, value); }
        }

        #region overridable methods

        /// <summary>
        /// Вызывает действия при изменении состояния окна.
        /// </summary>
        /// <param name="isExpanded">Значение True, если окно раскрыто; в противном случае - False.</param>
        protected virtual void OnIsExpandedChanged(bool isExpanded)
        {
            var command = IsExpandedChangedCommand;
            if (command == null)
                return;

            // CanExecute receives the same bool as Execute, so a command can, for example, refuse
            // only collapsing (false) while still handling expanding.
            if (command.CanExecute(isExpanded))
                command.Execute(isExpanded);
        }

        #endregion overridable methods

        #region overrided methods

        /// <inheritdoc />
        protected override void OnExpanded()
        {
            // The base call raises the Expanded event before the command runs, so event handlers
            // see the change first.
            base.OnExpanded();
            OnIsExpandedChanged(true);
        }

        /// <inheritdoc />
        protected override void OnCollapsed()
        {
            // As with expanding, the Collapsed event is raised first and the command then runs
            // with false.
            base.OnCollapsed();
            OnIsExpandedChanged(false);
        }

        #endregion overrided methods
    }
}
