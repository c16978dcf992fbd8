using System.ComponentModel;
using System.Windows;

namespace CSM.Common
{
    public static class DesignerHelper
    {
        private static bool? _isDesignMode;

        /// <summary>
        /// True when the process is the XAML designer.
        /// </summary>
        public static bool IsDesignMode
        {
            get
            {
                if (_isDesignMode == null)
                {
                    var property = DesignerProperties.IsInDesignModeProperty;
                    _isDesignMode = (bool)DependencyPropertyDescriptor.FromProperty(property, typeof(FrameworkElement))
                        .Metadata.DefaultValue;
                }
                return _isDesignMode.Value;
            }
        }
    }
}
