/*
 * One parameter of a localised text (TextBlockLocale, BitmapFontLocale). It is a FrameworkElement
 * so that a binding on Parameter can use the DataContext it gets from the control that hosts it.
 * Every change of Parameter raises PropertyChanged, which the hosting control answers by filling
 * the Locale string again.
 */
using System.ComponentModel;
using System.Windows;

namespace ca.talvetec.view.controls
{
    public class UserParameter : FrameworkElement, INotifyPropertyChanged
    {
        public const string PropertyParameter = "Parameter";

        /// <summary>
        /// DependencyProprerty for the Parameter property.
        /// Parameter can be null.
        /// </summary>
        public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register(
           "Parameter",
           typeof( object ),
           typeof( UserParameter ),
           new PropertyMetadata( new PropertyChangedCallback( OnDependencyPropertyParameterChange ) ) );

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or Sets the value put in place of the matching placeholder of the Locale string.
        /// </summary>
        public object Parameter
        {
            get
            {
                return GetValue( ParameterProperty );
            }
            set
            {
                SetValue( ParameterProperty, value );
            }
        }

        public static void OnDependencyPropertyParameterChange( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            UserParameter parameter = (UserParameter)d;

            if ( parameter.PropertyChanged != null )
            {
                parameter.PropertyChanged( parameter, new PropertyChangedEventArgs( PropertyParameter ) );
            }
        }

        public UserParameter() : base()
        {
        }
    }
}
