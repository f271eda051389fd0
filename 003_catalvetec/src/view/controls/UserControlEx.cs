/*
 * Tells listeners when a control's data context changes. The constructor binds
 * CustomDataContextProperty with a path-less Binding, so its value tracks the inherited
 * DataContext. Each change runs DataContextChanged, which raises OnDataContextChanged with the
 * control as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ca.talvetec.view.controls
{
    public class UserControlEx : UserControl
    {
        public delegate void OnDataContextChangedDelegate (object sender);
        /// <summary>
        /// Null when nobody has subscribed; DataContextChanged checks for that before raising it.
        /// </summary>
        public event OnDataContextChangedDelegate       OnDataContextChanged;

        // Standard properties that allow us to use bindings in the controls
        public static readonly DependencyProperty  CustomDataContextProperty =
                                                   DependencyProperty.Register("CustomDataContext",
                                                   typeof(object),
                                                   typeof(System.Windows.Controls.UserControl),
                                                   new PropertyMetadata(DataContextChanged));
                        

        // Pass data context changed event
        private static void DataContextChanged (object sender, DependencyPropertyChangedEventArgs e)
        {   
            // The cast holds for the binding set up in the constructor, since only UserControlEx
            // instances create it.
            UserControlEx       ctrl = (UserControlEx) sender;

            // Informs the data context changed handlers that the data context has changed
            if (ctrl.OnDataContextChanged != null)
                ctrl.OnDataContextChanged (ctrl);
        }   

        public UserControlEx ()
        {
            // Sets up binding support for the control on Silverlight
            this.SetBinding (CustomDataContextProperty, new Binding());
        }
    }
}
