using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ca.talvetec.view.controls
{
    /// <summary>
    /// Item list layout renderer that layouts out the item controls in the list.
    /// </summary>
    public class ItemListLayoutRenderer : ItemListRenderer
    {
        /// <summary>
        /// <see cref="Orientation"/> dependency property.
        /// </summary>
        public static DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(LayoutOrientation), typeof(ItemListLayoutRenderer), new PropertyMetadata(new PropertyChangedCallback(DependencyChanged)));
        /// <summary>
        /// <see cref="ItemPadding"/> dependency property.
        /// </summary>
        public static DependencyProperty ItemPaddingProperty = DependencyProperty.Register("ItemPadding", typeof(Thickness), typeof(ItemListLayoutRenderer), new PropertyMetadata(new PropertyChangedCallback(DependencyChanged)));
        /// <summary>
        /// <see cref="ItemScale"/> dependency property.
        /// </summary>
        public static DependencyProperty ItemScaleProperty = DependencyProperty.Register("ItemScale", typeof(double), typeof(ItemListLayoutRenderer), new PropertyMetadata(1.0, new PropertyChangedCallback(DependencyChanged)));
        /// <summary>
        /// <see cref="ItemVerticalAlignment"/> dependency property.
        /// </summary>
        public static DependencyProperty ItemVerticalAlignmentProperty = DependencyProperty.Register("ItemVerticalAlignment", typeof(VerticalAlignment), typeof(ItemListLayoutRenderer), new PropertyMetadata(new PropertyChangedCallback(DependencyChanged)));

        /// <summary>
        /// Updates the item layout when one of the dependency properties changes.
        /// </summary>
        /// <param name="sender">The renderer whose property changed.</param>
        /// <param name="e">Property change details.</param>
        private static void DependencyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ItemListLayoutRenderer renderer = (ItemListLayoutRenderer)sender;
            if (renderer != null)
            {
                renderer.UpdateItemLayout();
            }
        }

        /// <summary>
        /// Gets or sets the layout orientation.
        /// </summary>
        public LayoutOrientation Orientation
        {
            get
            {
                return (LayoutOrientation)this.GetValue(ItemListLayoutRenderer.OrientationProperty);
            }
            set
            {
                this.SetValue(ItemListLayoutRenderer.OrientationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the item padding.
        /// </summary>
        public Thickness ItemPadding
        {
            get
            {
                return (Thickness)this.GetValue(ItemListLayoutRenderer.ItemPaddingProperty);
            }
            set
            {
                this.SetValue(ItemListLayoutRenderer.ItemPaddingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the scaling applied to the item container.
        /// </summary>
        public double ItemScale
        {
            get
            {
                return (double)GetValue(ItemListLayoutRenderer.ItemScaleProperty);
            }
            set
            {
                SetValue(ItemListLayoutRenderer.ItemScaleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of items on a line.
        /// </summary>
        public VerticalAlignment ItemVerticalAlignment
        {
            get
            {
                return (VerticalAlignment)this.GetValue(ItemListLayoutRenderer.ItemVerticalAlignmentProperty);
            }
            set
            {
                this.SetValue(ItemListLayoutRenderer.ItemVerticalAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Adjust the vertical alignment for a line of items.
        /// </summary>
        /// <param name="startIndex">First child in a line.</param>
        /// <param name="endIndex">Last child in a line.</param>
        /// <param name="top">Top of the item line, padding offset included.</param>
        /// <param name="height">Height of the line.</param>
        private void AdjustVerticalAlignment(int startIndex, int endIndex, double top, double height)
        {
            VerticalAlignment alignment = this.ItemVerticalAlignment;
            if (alignment != VerticalAlignment.Top)
            {
                for (int i=startIndex; i<endIndex; ++i)
                {
                    FrameworkElement child = (FrameworkElement)this.Children[i];
                    if (child.ActualHeight < height)
                    {
                        if (alignment == VerticalAlignment.Center)
                        {
                            child.SetValue(Canvas.TopProperty, top + (height / 2) - (child.ActualHeight / 2));
                        }
                        else if (alignment == VerticalAlignment.Bottom)
                        {
                            child.SetValue(Canvas.TopProperty, top + (height - child.ActualHeight));                            
                        }
                    }
                }
            }
        }
        private ScaleTransform mScale;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemListLayoutRenderer"/> class.
        /// </summary>
        public ItemListLayoutRenderer()
            :base()
        {
            mScale = new ScaleTransform();
            this.ItemContainer.RenderTransform = mScale;
            this.ItemVerticalAlignment = VerticalAlignment.Top;
            this.ItemContainer.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.ItemContainer.VerticalAlignment = System.Windows.VerticalAlignment.Top;
        }

        /// <summary>
        /// Arrange the position and size of this item list on the screen.
        /// </summary>
        public override void UpdateItemLayout()
        {
            int startIndex, endIndex;

            double curLineX;            
            double curLineY;
            double maxLineWidth;
            double maxLineHeight;

            startIndex = 0;
            curLineX = 0;
            curLineY = 0;
            maxLineWidth = 0;
            maxLineHeight = 0;

            Thickness itemPadding = this.ItemPadding;
            double itemScale = this.ItemScale;
            double containerWidth = this.ActualWidth;

            if (itemScale != 0)
            {
                // If we want to increase size, the container needs to be smaller, while the scale is seen to be greater.
                // Use the unscaled size to lay out the components, then apply scaling as a rendering transform afterward.
                // This keeps the aspect layout of elements consisted, even with increased scaling.
                containerWidth /= itemScale;
                mScale.ScaleX = itemScale;
                mScale.ScaleY = itemScale;
            }
            else
            {
                mScale.ScaleX = 1;
                mScale.ScaleY = 1;
            }

            for (int index = 0; index < this.Children.Count; index++)
            {
                FrameworkElement item = (FrameworkElement)this.Children[index];
                if ((this.Orientation == LayoutOrientation.Both))
                {
                    if ((maxLineHeight != 0.0) && ((curLineX + itemPadding.Left) + item.ActualWidth >= containerWidth))
                    {
                        AdjustVerticalAlignment(startIndex, index, curLineY + itemPadding.Top, maxLineHeight);
                        startIndex = index;
                        curLineX = 0;
                        curLineY += maxLineHeight + itemPadding.Bottom;
                        maxLineHeight = 0;
                    }
                }
                item.SetValue(Canvas.LeftProperty, curLineX + itemPadding.Left);
                item.SetValue(Canvas.TopProperty, curLineY + itemPadding.Top);
                if ((curLineX + itemPadding.Left + item.ActualWidth) > maxLineWidth)
                {
                    maxLineWidth = curLineX + itemPadding.Left + item.ActualWidth;
                }
                if (item.ActualHeight > maxLineHeight)
                {
                    maxLineHeight = item.ActualHeight;
                }

                
                if (this.Orientation == LayoutOrientation.Vertical)
                {
                    curLineY += item.ActualHeight + itemPadding.Bottom;
                    startIndex = index + 1;
                }
                else
                {
                    curLineX += item.ActualWidth + itemPadding.Right;
                }
            }
            AdjustVerticalAlignment(startIndex, this.Children.Count, curLineY + itemPadding.Top, maxLineHeight);

            // Set the size of the containers since we're dealing with absolute positions.
            // Container size is based on unscaled size.
            if (this.Orientation == LayoutOrientation.Horizontal)
            {
                ItemContainer.Width = (maxLineWidth + itemPadding.Right) * itemScale;
            }
            else
            {
                ItemContainer.Width = double.NaN;
            }
            if (this.Orientation == LayoutOrientation.Vertical)
            {
                ItemContainer.Height = curLineY * itemScale;
            }
            else
            {
                ItemContainer.Height = (curLineY + maxLineHeight + itemPadding.Bottom) * itemScale;
            }            
        }
    }
}
