/*
 * Places arbitrary content on screen and lets the game rotate, stretch and move it through three
 * transforms created once in the constructor and combined into the element's render transform. The
 * Angle, Size and Position dependency properties feed their change callbacks, which push each new
 * value into the matching transform. CentrePosition reads and writes the translation directly,
 * using the laid-out size multiplied by the current scale.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace ca.talvetec.view.controls
{
    public class BaseViewObject : ContentPresenter
    {
        #region DEPENDENCY PROPERIES
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register ("Angle", typeof (double), typeof (BaseViewObject),
                new PropertyMetadata (OnAngleChange));

        /// <summary>
        /// Copies the new angle in degrees into Rotate, so setting Angle in code or through a
        /// binding turns the element. Rotate keeps its default centre, so the turn is about the
        /// element's top-left corner.
        /// </summary>
        public static void OnAngleChange (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BaseViewObject parent = (BaseViewObject)sender;
            parent.Rotate.Angle = (double)e.NewValue;
        }

        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register ("Size", typeof (Size), typeof (BaseViewObject),
                new PropertyMetadata (OnSizeChange));

        /// <summary>
        /// Size is not a pixel size: its width and height become scale factors, so a Size of (1.5,
        /// 2) stretches the content 1.5 times across and 2 times down.
        /// </summary>
        public static void OnSizeChange (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BaseViewObject parent = (BaseViewObject)sender;
            Size size = (Size)e.NewValue;
            parent.Scale.ScaleX = size.Width;
            parent.Scale.ScaleY = size.Height;
        }

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register ("Position", typeof (Point), typeof (BaseViewObject),
                new PropertyMetadata (OnPositionChange));

        /// <summary>
        /// Position becomes the translation offset in pixels, applied after rotation and scaling.
        /// </summary>
        public static void OnPositionChange (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BaseViewObject parent = (BaseViewObject)sender;
            Point pos = (Point)e.NewValue;
            parent.Translate.X = pos.X;
            parent.Translate.Y = pos.Y;
        }
        #endregion

        #region MEMBERS
        public RotateTransform Rotate { get; protected set; }
        public ScaleTransform Scale { get; protected set; }
        public TranslateTransform Translate { get; protected set; }
        #endregion

        #region PROPERTIES
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public Size Size
        {
            get { return (Size)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public Point Position
        {
            get { return (Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// Rotation is ignored. Example: Translate.X 10, ActualWidth 100, ScaleX 2 gives a centre x
        /// of 10 + 100 × 0.5 × 2 = 110. ActualWidth is 0 before layout, so until then the centre
        /// equals the translation.
        /// </summary>
        public ca.talvetec.math.Point CentrePosition
        {
            get { return new ca.talvetec.math.Point(this.Translate.X + this.ActualWidth * 0.5 * this.Scale.ScaleX, this.Translate.Y + this.ActualHeight * 0.5 * this.Scale.ScaleY); }
            set
            {
                this.Translate.X = value.x - this.ActualWidth * 0.5 * this.Scale.ScaleX;
                this.Translate.Y = value.y - this.ActualHeight * 0.5 * this.Scale.ScaleY;
            }
        }
        #endregion

        /// <summary>
        /// Children are applied in the order added: rotate, then scale, then translate. Reordering
        /// them would change where a rotated or scaled element ends up.
        /// </summary>
        public BaseViewObject ()
        {
            Rotate = new RotateTransform ();
            Scale = new ScaleTransform ();
            Translate = new TranslateTransform ();

            //Pack into one big group
            TransformGroup group = new TransformGroup ();
            group.Children.Add (Rotate);
            group.Children.Add (Scale);
            group.Children.Add (Translate);
            this.RenderTransform = group;
        }
    }
}
