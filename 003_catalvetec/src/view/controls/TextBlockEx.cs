using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ca.talvetec.view.controls
{
    public class TextBlockEx : UserControl
    {
        /// <summary>
        /// Contains a list of available targets for the URL link.
        /// </summary>
        public enum NavigateTargetType
        { _blank, _parent, _self, _top };

        /// <summary>
        /// The FontSource property sets the font source.
        /// </summary>
        public FontSource FontSource
        {
            get { return TextControl.FontSource; }
            set { TextControl.FontSource = value; }
        }

        /// <summary>
        /// The LineHeight property specifies the height of each line of application text to use.
        /// </summary>
        public double LineHeight
        {
            get { return TextControl.LineHeight; }
            set { TextControl.LineHeight = value; }
        }

        /// <summary>
        /// The LineStackingStrategy property specifies how lines are placed within a paragraph.
        /// </summary>
        public LineStackingStrategy LineStackingStrategy
        {
            get { return TextControl.LineStackingStrategy; }
            set { TextControl.LineStackingStrategy = value; }
        }

        /// <summary>
        /// The TextAlignment property specifies the horizontal alignment of application text.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return TextControl.TextAlignment; }
            set { TextControl.TextAlignment = value; }
        }

        /// <summary>
        /// The TextDecorations property specifies the type of decoration to apply to text.
        /// </summary>
        public TextDecorationCollection TextDecorations
        {
            get { return TextControl.TextDecorations; }
            set { TextControl.TextDecorations = value; }
        }

        /// <summary>
        /// The Text property contains the text content of the text element.
        /// </summary>
        public String Text
        {
            get { return TextControl.Text; }
            set { TextControl.Text = value; }
        }

        /// <summary>
        /// The TextWrapping property returns the expected behavior for text wrapping.
        /// </summary>
        public TextWrapping TextWrapping
        {
            get { return TextControl.TextWrapping; }
            set { TextControl.TextWrapping = value; }
        }

        public TextBlock TextControl { get; set; }

        public static readonly DependencyProperty FontSourceExProperty = DependencyProperty.Register("FontSourceEx", typeof(FontSourceEx), typeof(TextBlockEx), new PropertyMetadata(OnFontSourceExChange));

        /// <summary>
        /// Gets or sets the FontSource property.
        /// </summary>
        public FontSourceEx FontSourceEx
        {
            get { return (FontSourceEx)GetValue(FontSourceExProperty); }
            set { SetValue(FontSourceExProperty, value); TextControl.FontSource = value.FontSource; }
        }

        /// <summary>
        /// The NavigateUrl property contains the URL for the target of the link within the
        /// text content of a tag.
        /// </summary>
        public String NavigateUrl { get; set; }

        /// <summary>
        /// The NavigateTarget property contains an enumeration value of the valid atomic
        /// targets for a URL.
        /// </summary>
        public NavigateTargetType NavigateTarget { get; set; }

        public static void OnFontSourceExChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBlockEx label = (TextBlockEx)d;
            FontSourceEx font = (FontSourceEx)e.NewValue;

            label.FontSourceEx = font;
        }

        public TextBlockEx()
        {
            TextControl = new TextBlock();
            Content = TextControl;

            MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        /// <summary>
        /// Opens NavigateUrl in the browser frame named by NavigateTarget (the enum names are the
        /// HTML target names); a relative URL is taken from the page that hosts the application.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!String.IsNullOrEmpty(NavigateUrl))
            {
                Uri uri = new Uri(NavigateUrl, UriKind.RelativeOrAbsolute);
                if (!uri.IsAbsoluteUri)
                    uri = new Uri(HtmlPage.Document.DocumentUri, uri);

                HtmlPage.Window.Navigate(uri, NavigateTarget.ToString());
                e.Handled = true;
            }
        }
    }
}
