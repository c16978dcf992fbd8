/*
 * Holds one arbitrary object in the Data dependency property of a Freezable, so the object can be
 * placed in a resource dictionary and set or read through bindings.
 */
namespace CSM.Controls.Helpers
{
    using System.Windows;

    public class BindingProxy : Freezable
    {
        #region Constructors and Destructors

        public BindingProxy()
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// Starts as null until a binding or setter supplies a value.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            "Data", 
            typeof(object), 
            typeof(BindingProxy), 
            new UIPropertyMetadata(null));

        #endregion

        #region Public Properties

        public object Data
        {
            get
            {
                return this.GetValue(DataProperty);
            }

            set
            {
                this.SetValue(DataProperty, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Freezable calls this factory when making copies; returning a new BindingProxy keeps
        /// those copies the same type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #endregion
    }
}
