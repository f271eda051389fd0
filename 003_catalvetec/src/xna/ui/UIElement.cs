/*
 * The base of every element in the UI tree. Position is relative to the Parent panel, Size is in
 * pixels, Rotation.z is in radians about Origin, and Opacity runs from 0 to 1 and multiplies down
 * the tree. The virtual key and mouse handlers are the input the panels route to the element that
 * has focus; the base handlers raise the element's events.
 */
using ca.talvetec.math;

namespace ca.talvetec.xna.ui
{
    public class UIElement
    {
        public delegate void OnMouseLeftButtonUpDelegate(object sender, Point point);

        /// <summary>
        /// Raised when the left button (or a touch) is released over this element.
        /// </summary>
        public event OnMouseLeftButtonUpDelegate OnMouseLeftButtonUp;

        public string Name;
        public bool Visible;
        public bool Enabled;
        public double Opacity;
        public UIElement Parent;

        public Point Position;
        public Point Size;
        public Point Origin;
        public Point Rotation;

        /// <summary>
        /// The child that receives key and mouse input; only panels set it.
        /// </summary>
        protected UIElement mCurrentFocus;

        public UIElement()
        {
            Visible = true;
            Enabled = true;
            Opacity = 1.0;

            Position = new Point();
            Size = new Point();
            Origin = new Point();
            Rotation = new Point();
        }

        /// <summary>
        /// Adds the position of this element and of every parent to point, so a caller that
        /// starts from (0, 0) gets the element's position on the screen.
        /// </summary>
        public void GetAbsolutePosition(ref Point point)
        {
            point.x += Position.x;
            point.y += Position.y;

            if (Parent != null)
                Parent.GetAbsolutePosition(ref point);
        }

        public double GetAbsoluteOpacity()
        {
            if (Parent != null)
                return Opacity * Parent.GetAbsoluteOpacity();

            return Opacity;
        }

        /// <summary>
        /// Tests a screen point against the element's rectangle, edges included.
        /// </summary>
        public bool IsPointInside(Point point)
        {
            Point pos = new Point();
            GetAbsolutePosition(ref pos);

            return point.x >= pos.x && point.x <= pos.x + Size.x &&
                   point.y >= pos.y && point.y <= pos.y + Size.y;
        }

        public void SetSize(double width, double height)
        {
            Size.x = width;
            Size.y = height;
        }

        /// <summary>
        /// Called by the parent panel when the element takes the focus.
        /// </summary>
        public virtual void HasFocus()
        {
        }

        /// <summary>
        /// Called by the parent panel when another element takes the focus.
        /// </summary>
        public virtual void LostFocus()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void KeyDown(int key)
        {
        }

        public virtual void KeyUp(int key)
        {
        }

        public virtual void MouseEnter()
        {
        }

        public virtual void MouseLeave()
        {
        }

        public virtual void MouseLeftButtonDown(Point point)
        {
        }

        public virtual void MouseLeftButtonUp(Point point)
        {
            if (OnMouseLeftButtonUp != null && IsPointInside(point))
            {
                OnMouseLeftButtonUp(this, point);
            }
        }

        public virtual void MouseMove(Point point)
        {
        }

        public virtual void MouseWheel(double value)
        {
        }
    }
}
