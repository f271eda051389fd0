/*
 * Tracks a button's state from mouse events: hover on enter, normal on leave, pressed on
 * left-button down, and back to hover on release. OnClick fires only when a release follows a
 * press and lands inside the element. None of these handlers changes the state away from Disabled,
 * and each one still forwards to the base element.
 */
using ca.talvetec.math;

namespace ca.talvetec.xna.ui
{
    public class Button : UIElement
    {
        public delegate void OnClickDelegate(object sender);

        // Actions

        public event OnClickDelegate OnClick;

        public State CurrentState;

        /// <summary>
        /// These values double as sprite frame indices in XnaButton.
        /// </summary>
        public enum State
        {
            Normal = 0,
            Hover,
            Pressed,
            Disabled
        };

        public Button()
        {
            CurrentState = State.Normal;
        }

        public override void MouseEnter()
        {
            if (CurrentState != State.Disabled)
            {
                CurrentState = State.Hover;
            }
            base.MouseEnter();
        }

        public override void MouseLeave()
        {
            if (CurrentState != State.Disabled)
            {
                CurrentState = State.Normal;
            }
            base.MouseLeave();
        }

        public override void MouseLeftButtonDown(Point point)
        {
            if (CurrentState != State.Disabled)
            {
                CurrentState = State.Pressed;
            }
            base.MouseLeftButtonDown(point);
        }

        public override void MouseLeftButtonUp(Point point)
        {
            // Leaving while pressed resets the state to Normal first, so a later release does not
            // click.
            if (CurrentState == State.Pressed)
            {
                CurrentState = State.Hover;

                if (OnClick != null && IsPointInside(point))
                {
                    OnClick(this);
                }
            }
            base.MouseLeftButtonUp(point);
        }
    }
}
