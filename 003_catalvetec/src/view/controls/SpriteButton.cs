/*
 * A button drawn from a sprite sheet, with bitmap-font text laid over it. Each dependency property
 * has a static change callback that forwards the new value to one of two inner controls, a Sprite
 * and a BitmapFontLocale. These sit stacked in a Grid that becomes the button's content. Button
 * state changes pick the sprite frame and move the text through a shared translate transform, so
 * the two offset properties only take effect through OnButtonStateChange.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ca.talvetec.data;

namespace ca.talvetec.view.controls
{
    public class SpriteButton : ButtonEx
    {

        /// <summary>
        /// Source is handed to the inner sprite; once the sprite has loaded, OnSpriteLoad applies
        /// the Animation name again.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(object), typeof(SpriteButton), new PropertyMetadata(OnDependencyPropertySourceChange));
        /// <summary>
        /// Names the sprite animation to show; the default is null, and each change restarts it at
        /// frame 0.
        /// </summary>
        public static readonly DependencyProperty AnimationProperty = DependencyProperty.Register("Animation", typeof(string), typeof(SpriteButton), new PropertyMetadata(null, OnDependencyPropertyAnimationChange));
        /// <summary>
        /// Both offsets share one callback that re-runs OnButtonStateChange for the current state,
        /// so a new offset moves the text at once.
        /// </summary>
        public static readonly DependencyProperty TextOffsetProperty = DependencyProperty.Register("TextOffset", typeof(Point), typeof(SpriteButton), new PropertyMetadata(OnDependencyPropertyTextOffsetChange));
        /// <summary>
        /// Added to TextOffset while the button is pressed, so it is a shift from the normal
        /// position, not an absolute place.
        /// </summary>
        public static readonly DependencyProperty TextPressedOffsetProperty = DependencyProperty.Register("TextPressedOffset", typeof(Point), typeof(SpriteButton), new PropertyMetadata(OnDependencyPropertyTextOffsetChange));

        /// <summary>
        /// Font, text, locale, locale key and parameters are passed straight through to the bitmap
        /// font, which does the text lookup and drawing.
        /// </summary>
        public static readonly DependencyProperty FontSourceProperty = DependencyProperty.Register("FontSource", typeof(object), typeof(SpriteButton), new PropertyMetadata(OnDependencyPropertyFontSourceChange));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SpriteButton), new PropertyMetadata(OnDependencyPropertyTextChange));
        public static readonly DependencyProperty LocaleProperty = DependencyProperty.Register("Locale", typeof(Locale), typeof(SpriteButton), new PropertyMetadata(OnDependencyPropertyLocaleChange));
        public static readonly DependencyProperty LocaleKeyProperty = DependencyProperty.Register("LocaleKey", typeof(string), typeof(SpriteButton), new PropertyMetadata(OnDependencyPropertyLocaleKeyChange));
        /// <summary>
        /// Its items are copied into the font's own LocaleParameters; the collection itself is not
        /// handed over.
        /// </summary>
        public static readonly DependencyProperty LocaleParametersProperty = DependencyProperty.Register("LocaleParameters", typeof(Collection<UserParameter>), typeof(SpriteButton), new PropertyMetadata(OnDependencyPropertyParametersChange));

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string Animation
        {
            get { return (string)GetValue(AnimationProperty); }
            set { SetValue(AnimationProperty, value); }
        }

        public Point TextOffset
        {
            get { return (Point)GetValue(TextOffsetProperty); }
            set { SetValue(TextOffsetProperty, value); }
        }

        public Point TextPressedOffset
        {
            get { return (Point)GetValue(TextPressedOffsetProperty); }
            set { SetValue(TextPressedOffsetProperty, value); }
        }

        public object FontSource
        {
            get { return GetValue(FontSourceProperty); }
            set { SetValue(FontSourceProperty, value); }
        }

        public object Text
        {
            get { return GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Locale Locale
        {
            get { return (Locale)GetValue(LocaleProperty); }
            set { SetValue(LocaleProperty, value); }
        }

        public string LocaleKey
        {
            get { return (string)GetValue(LocaleKeyProperty); }
            set { SetValue(LocaleKeyProperty, value); }
        }

        public Collection<UserParameter> LocaleParameters
        {
            get { return (Collection<UserParameter>)GetValue(LocaleParametersProperty); }
            protected set { SetValue(LocaleParametersProperty, value); }
        }

        /// <summary>
        /// The inner controls and the text transform are created once in the constructor and live
        /// as long as the button.
        /// </summary>
        private Grid mGrid;
        private Sprite mSprite;
        private BitmapFontLocale mBitmapFont;
        private TranslateTransform mFontTransform;

        /// <summary>
        /// Runs when the sprite's source finishes loading and shows the first frame of the named
        /// animation.
        /// </summary>
        private void OnSpriteLoad(object sender)
        {
            // The name is set again (through null, as an equal value raises no change) so that the
            // sprite looks it up among the animations just loaded.
            mSprite.CurrentAnimation = null;
            mSprite.CurrentAnimation = Animation;
            mSprite.SetFrame(0);
        }

        public static void OnDependencyPropertySourceChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SpriteButton button = (SpriteButton)sender;
            button.mSprite.Source = e.NewValue;
            button.Animation = button.Animation;
        }

        /// <summary>
        /// Rewinding to frame 0 means the frame shown no longer follows the button state until the
        /// next state change.
        /// </summary>
        public static void OnDependencyPropertyAnimationChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SpriteButton button = (SpriteButton)sender;
            string animation = (string)e.NewValue;

            button.mSprite.CurrentAnimation = animation;
            button.mSprite.SetFrame(0);
        }

        public static void OnDependencyPropertyFontSourceChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SpriteButton button = (SpriteButton)sender;
            button.mBitmapFont.Source = e.NewValue;
        }

        public static void OnDependencyPropertyTextChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SpriteButton button = (SpriteButton)sender;
            button.mBitmapFont.Text = (string)e.NewValue;
        }

        public static void OnDependencyPropertyTextOffsetChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SpriteButton button = (SpriteButton)sender;
            button.OnButtonStateChange(button.CurrentState);
        }

        public static void OnDependencyPropertyLocaleChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SpriteButton button = (SpriteButton)sender;
            button.mBitmapFont.Locale = (Locale)e.NewValue;
        }

        public static void OnDependencyPropertyLocaleKeyChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SpriteButton button = (SpriteButton)sender;
            button.mBitmapFont.LocaleKey = (string)e.NewValue;
        }

        /// <summary>
        /// Clears and then refills the font's existing list instead of replacing it, so the font
        /// keeps the same collection object.
        /// </summary>
        public static void OnDependencyPropertyParametersChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SpriteButton button = (SpriteButton)sender;

            button.mBitmapFont.LocaleParameters.Clear();
            button.mBitmapFont.LocaleParameters.AddRange((Collection<UserParameter>)e.NewValue);
        }

        /// <summary>
        /// The sprite frame number is the state's numeric value, so the sheet's frames must follow
        /// the order of the ButtonState values.
        /// </summary>
        protected override void OnButtonStateChange(ButtonEx.ButtonState state)
        {
            mSprite.SetFrame((int)state);

            if (state == ButtonEx.ButtonState.Pressed)
            {
                Point current = TextOffset;
                Point pressed = TextPressedOffset;

                // Pressed adds both offsets: a TextOffset of (0,2) with a TextPressedOffset of
                // (1,1) places the text at (1,3).
                mFontTransform.X = current.X + pressed.X;
                mFontTransform.Y = current.Y + pressed.Y;
            }
            else
            {
                // Every other state uses TextOffset alone, which undoes the pressed shift.
                Point current = TextOffset;

                mFontTransform.X = current.X;
                mFontTransform.Y = current.Y;
            }
        }

        public SpriteButton()
        {
            mGrid = new Grid();
            mSprite = new Sprite();
            mBitmapFont = new BitmapFontLocale();
            mFontTransform = new TranslateTransform();

            // This is the same transform object that OnButtonStateChange moves, so later offsets
            // need no reassignment.
            mBitmapFont.RenderTransform = mFontTransform;
            mBitmapFont.TextHorizontalAlignment = HorizontalAlignment.Center;

            mSprite.OnLoad += OnSpriteLoad;

            // Added after the sprite, the font is drawn on top of it in the grid.
            mGrid.Children.Add(mSprite);
            mGrid.Children.Add(mBitmapFont);

            Content = mGrid;
        }
    }
}
