/*
 * Holds one object in the Data dependency property. Because the class derives from Freezable,
 * instances declared as resources can take part in bindings, and CreateInstanceCore supplies the
 * new instance that Freezable needs when it clones itself.
 */
using System.Windows;

namespace Pritarix.DotNetFX.Converters {
    public class BindingProxy : Freezable {
        #region Public Properties
        public object Data {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        #region Overrides of Freezable
        protected override Freezable CreateInstanceCore() {
            return new BindingProxy();
        }
        #endregion

        #endregion

        #region Public Properties


        /// <summary>
        /// Registered with a null default. The string "Data" must match the wrapper property so
        /// that XAML bindings resolve to this slot.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        #endregion
    }
}
