/*
 * A button whose look is left to the subclass. ButtonBase supplies the click, capture and
 * IsPressed logic; ButtonEx turns IsEnabled, IsPressed and IsMouseOver into one ButtonState and
 * calls OnButtonStateChange each time it changes. The state values are frame indices, so a
 * subclass such as SpriteButton can show state n as sprite frame n.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ca.talvetec.view.controls
{
    public class ButtonEx : ButtonBase
    {
        /// <summary>
        /// Visual states of the button, in the order of xna/ui/Button.State; each value is also
        /// the frame index that shows that state.
        /// </summary>
        public enum ButtonState
        {
            Normal = 0,
            Hover,
            Pressed,
            Disabled
        };

        private ButtonState mCurrentState;

        /// <summary>
        /// The state last passed to OnButtonStateChange.
        /// </summary>
        public ButtonState CurrentState
        {
            get { return mCurrentState; }
        }

        /// <summary>
        /// Called whenever CurrentState changes; override to show the new state.
        /// </summary>
        protected virtual void OnButtonStateChange(ButtonState state)
        {
        }

        /// <summary>
        /// Works out the state from the ButtonBase flags, with Disabled first and Pressed before
        /// Hover, and reports it when it differs from CurrentState.
        /// </summary>
        private void UpdateButtonState()
        {
            ButtonState state;

            if (!IsEnabled)
            {
                state = ButtonState.Disabled;
            }
            else if (IsPressed)
            {
                state = ButtonState.Pressed;
            }
            else if (IsMouseOver)
            {
                state = ButtonState.Hover;
            }
            else
            {
                state = ButtonState.Normal;
            }

            if (state != mCurrentState)
            {
                mCurrentState = state;
                OnButtonStateChange(state);
            }
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateButtonState();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateButtonState();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateButtonState();
        }

        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
            UpdateButtonState();
        }

        public ButtonEx()
        {
            // Keeps ContentControl's plain template (a ContentPresenter), so only the content
            // set by the subclass is drawn.
            DefaultStyleKey = typeof(ContentControl);

            mCurrentState = ButtonState.Normal;
            IsEnabledChanged += OnIsEnabledChanged;
        }
    }
}
