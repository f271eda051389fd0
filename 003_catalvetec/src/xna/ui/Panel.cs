/*
 * A container element that keeps its children's Parent in step with the Children collection and
 * routes input to one focused descendant. A left-button press hit-tests the children and moves
 * focus. Later keyboard, mouse and wheel events run the panel's own handler first and then go to
 * the focused element. Update and the name search walk the children in order, while the point hit
 * test walks them in reverse.
 */
using System.Collections.Specialized;

using ca.talvetec.data;
using ca.talvetec.math;

namespace ca.talvetec.xna.ui
{
    public class Panel : UIElement
    {
        public Collection<UIElement> Children;

        protected virtual void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A replace event carries both lists, so the new item gets this panel as Parent and
            // the old item's Parent is cleared.
            if (e.NewItems != null)
            for (int i = 0; i < e.NewItems.Count; i++)
            {
                ((UIElement)e.NewItems[i]).Parent = this;
            }

            if (e.OldItems != null)
            for (int i = 0; i < e.OldItems.Count; i++)
            {
                ((UIElement)e.OldItems[i]).Parent = null;
            }
        }

        public override void KeyDown(int key)
        {
            base.KeyDown(key);

            if (mCurrentFocus != null)
            mCurrentFocus.KeyDown(key);
        }

        public override void KeyUp(int key)
        {
            base.KeyUp(key);

            if (mCurrentFocus != null)
            mCurrentFocus.KeyUp(key);
        }

        public override void MouseEnter()
        {
            base.MouseEnter();

            if (mCurrentFocus != null)
            mCurrentFocus.MouseEnter();
        }

        public override void MouseLeave()
        {
            base.MouseLeave();

            if (mCurrentFocus != null)
            mCurrentFocus.MouseLeave();
        }

        /// <summary>
        /// The early return means the panel's base handler runs only when the press changes focus.
        /// A press on empty space clears focus and calls LostFocus on the old element.
        /// </summary>
        public override void MouseLeftButtonDown(Point point)
        {
            UIElement tElement = FindChild(point);
            if (mCurrentFocus == tElement)
            {
                if (mCurrentFocus != null)
                mCurrentFocus.MouseLeftButtonDown(point);
                return;
            }

            if (mCurrentFocus != null)
            mCurrentFocus.LostFocus();

            mCurrentFocus = tElement;
            if (mCurrentFocus != null)
            {
                mCurrentFocus.HasFocus();
                mCurrentFocus.MouseLeftButtonDown(point);
            }

            base.MouseLeftButtonDown(point);
        }

        public override void MouseLeftButtonUp(Point point)
        {
            base.MouseLeftButtonUp(point);

            if (mCurrentFocus != null)
            mCurrentFocus.MouseLeftButtonUp(point);
        }

        public override void MouseMove(Point point)
        {
            base.MouseMove(point);

            if (mCurrentFocus != null)
            mCurrentFocus.MouseMove(point);
        }

        public override void MouseWheel(double value)
        {
            base.MouseWheel(value);

            if (mCurrentFocus != null)
            mCurrentFocus.MouseWheel(value);
        }

        /// <summary>
        /// Searches from the last child back, so later children win where they overlap. A nested
        /// panel is searched first and returns its deepest hit, so focus can skip the panels in
        /// between. The nested panel itself is returned only when none of its children is hit.
        /// </summary>
        private UIElement FindChild(Point point)
        {
            Point pos = new Point();
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                UIElement element = Children[i];

                // Disabled, hidden or fully transparent children are skipped along with everything
                // inside them.
                if (!element.Enabled || !element.Visible || element.Opacity <= 0)
                continue;

                if (element is Panel)
                {
                    UIElement tChild = ((Panel)element).FindChild(point);
                    if (tChild != null) return tChild;
                }

                pos.x = pos.y = 0;
                element.GetAbsolutePosition(ref pos);

                // Bounds include both edges, so a point on the shared border of two adjacent
                // children goes to the later one.
                if (point.x >= pos.x && point.x <= pos.x + element.Size.x &&
                    point.y >= pos.y && point.y <= pos.y + element.Size.y )
                {
                    return element;
                }
            }

            return null;
        }

        public Panel()
        {
            Children = new Collection<UIElement>();
            Children.CollectionChanged += OnChildrenCollectionChanged;
        }

        public override void Update()
        {
            base.Update();

            for (int i = 0; i < Children.Count; i++)
            {
                // Unlike the hit test, this loop still updates disabled children.
                if (!Children[i].Visible || Children[i].Opacity <= 0)
                continue;

                Children[i].Update();
            }
        }

        /// <summary>
        /// Matches this panel first, then searches depth-first in child order, returning the first
        /// match or null.
        /// </summary>
        public UIElement FindChild(string name)
        {
            if (name == Name) return this;

            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i].Name == name) return Children[i];

                if (Children[i] is Panel)
                {
                    UIElement element = ((Panel)Children[i]).FindChild(name);
                    if (element != null) return element;
                }
            }

            return null;
        }
    }
}
