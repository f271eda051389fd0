/*
 * Non-visual element that pushes a bindable State string into VisualStateManager on another
 * Control, so that bindings can switch that control's visual states. Setting either State or
 * StateControl calls GoToState once both are present, using the UseTransitions flag, which
 * defaults to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace ca.talvetec.view.controls
{
    public class VisualStateController : FrameworkElement
    {
        public static readonly DependencyProperty StateControlProperty = DependencyProperty.Register("StateControl", typeof(Control), typeof(VisualStateController), new PropertyMetadata(new PropertyChangedCallback(OnStateControlChange)));
        public Control StateControl
        {
            get { return (Control)GetValue(StateControlProperty); }
            set { SetValue(StateControlProperty, value); }
        }

        public static void OnStateControlChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VisualStateController controller = (VisualStateController)sender;
            // Applies the current State to a newly assigned control; a null or empty State is
            // skipped, so no state change is requested.
            if (controller.StateControl != null && controller.State != null && controller.State.Length > 0)
            {
                VisualStateManager.GoToState(controller.StateControl, controller.State, controller.UseTransitions);
            }
        }

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(string), typeof(VisualStateController), new PropertyMetadata(new PropertyChangedCallback(OnStateChange)));
        public string State
        {
            get { return (string)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public static void OnStateChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VisualStateController controller = (VisualStateController)sender;
            // Uses the new value from the event. Unlike the control callback, this has no length
            // check, so an empty string still reaches GoToState.
            if (controller.StateControl != null && e.NewValue != null)
            {
                VisualStateManager.GoToState(controller.StateControl, (string)e.NewValue, controller.UseTransitions);
            }
        }

        /// <summary>
        /// Changing this has no callback, so it only affects the next state change.
        /// </summary>
        public static readonly DependencyProperty UseTransitionsProperty = DependencyProperty.Register("UseTransitions", typeof(bool), typeof(VisualStateController), new PropertyMetadata(true));
        public bool UseTransitions
        {
            get { return (bool)GetValue(UseTransitionsProperty); }
            set { SetValue(UseTransitionsProperty, value); }
        }
    }
}
