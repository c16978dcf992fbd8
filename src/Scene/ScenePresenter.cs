/*
 * Declares a content control with two boolean dependency properties, IsSceneVisible (default true)
 * and IsViewPortsTransformationEnabled (default false). Its appearance comes from the default
 * style keyed by its own type.
 */
namespace CSM.Controls.Scene
{
    using System.Windows;
    using System.Windows.Controls;

    public sealed class ScenePresenter : ContentControl
    {
        public static readonly DependencyProperty IsSceneVisibleProperty;
        public static readonly DependencyProperty IsViewPortsTransformationEnabledProperty;

        static ScenePresenter()
        {
            // Defaults to true, so the scene counts as visible until set otherwise; changes go to
            // OnIsSceneVisibleChanged.
            IsSceneVisibleProperty = DependencyProperty.Register(
                nameof(IsSceneVisible), 
                typeof(bool), 
                typeof(ScenePresenter), 
                new FrameworkPropertyMetadata(true, OnIsSceneVisibleChanged));
            // Defaults to false and has no change callback, so only bindings or templates reading
            // it react to changes.
            IsViewPortsTransformationEnabledProperty = DependencyProperty.Register(
                nameof(IsViewPortsTransformationEnabled), 
                typeof(bool), 
                typeof(ScenePresenter), 
                new FrameworkPropertyMetadata(false));
            // Without this override the control would use the ContentControl style instead of a
            // ScenePresenter theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScenePresenter), 
                new FrameworkPropertyMetadata(typeof(ScenePresenter)));
        }

        public bool IsSceneVisible
        {
            get => (bool)GetValue(IsSceneVisibleProperty);
            set => SetValue(IsSceneVisibleProperty, value);
        }

        public bool IsViewPortsTransformationEnabled
        {
            get => (bool)GetValue(IsViewPortsTransformationEnabledProperty);
            set => SetValue(IsViewPortsTransformationEnabledProperty, value);
        }

        private static void OnIsSceneVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
