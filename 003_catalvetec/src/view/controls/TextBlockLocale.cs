/*
 * A user control that shows a text block whose text is looked up in a Locale by LocaleKey, with
 * LocaleParameters supplying values for placeholders. The three dependency property callbacks keep
 * event subscriptions in step with the current values: the Locale's PropertyChanged, the parameter
 * collection's CollectionChanged and each parameter's PropertyChanged all lead to UpdateText,
 * which rebuilds the text. Parameters are also placed in the control's grid beside the text block,
 * and they are removed when they leave the collection or the collection is replaced.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ca.talvetec.data;

namespace ca.talvetec.view.controls
{
    public class TextBlockLocale : UserControl
    {
        /// <summary>
        /// DependencyProprerty for the Locale property.
        /// Locale cannot be null.
        /// </summary>
        public static readonly DependencyProperty LocaleProperty = DependencyProperty.Register(
           "Locale",
           typeof( Locale ),
           typeof( TextBlockLocale ),
           new PropertyMetadata( new PropertyChangedCallback( OnDependencyPropertyLocaleChange ) ) );

        /// <summary>
        /// DependencyProprerty for the LocaleKey property.
        /// LocaleKey cannot be null.
        /// </summary>
        public static readonly DependencyProperty LocaleKeyProperty = DependencyProperty.Register(
           "LocaleKey",
           typeof( string ),
           typeof( TextBlockLocale ),
           new PropertyMetadata( new PropertyChangedCallback( OnDependencyPropertyLocaleKeyChange ) ) );

        /// <summary>
        /// DependencyProprerty for the LocaleParameters property.
        /// LocaleParameters can be null.
        /// </summary>
        public static readonly DependencyProperty LocaleParametersProperty = DependencyProperty.Register(
           "LocaleParameters",
           typeof(Collection<UserParameter>),
           typeof( TextBlockLocale ),
           new PropertyMetadata( new PropertyChangedCallback( OnDependencyPropertyParametersChange ) ) );

        /// <summary>
        /// Holds TextControl and every current parameter; it is the control's Content.
        /// </summary>
        private Grid mGrid = null;
        /// <summary>
        /// The Locale last seen by the change callback, kept so the handler can be detached from it
        /// when the value changes.
        /// </summary>
        private Locale mLocale = null;
        /// <summary>
        /// The parameter collection whose events this control is currently subscribed to.
        /// </summary>
        private Collection<UserParameter> mParameter = null;

        public TextBlock TextControl
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets the Locale
        /// </summary>
        public Locale Locale
        {
            get
            {
                return (Locale)GetValue( LocaleProperty );
            }
            set
            {
                SetValue( LocaleProperty, value );
            }
        }

        /// <summary>
        /// Gets or Sets the string keyword that maps into the Locale
        /// </summary>
        public string LocaleKey
        {
            get
            {
                return (string)GetValue( LocaleKeyProperty );
            }
            set
            {
                SetValue( LocaleKeyProperty, value );
            }
        }

        /// <summary>
        /// Gets or Sets the user parameters. This is for replacing %%#%% with objects specified
        /// by the user, where # is an unsigned int.
        /// </summary>
        public Collection<UserParameter> LocaleParameters
        {
            get
            {
                return (Collection<UserParameter>)GetValue( LocaleParametersProperty );
            }
            // The protected setter only limits the CLR wrapper; the value can still change through
            // the dependency property, and the change callback then swaps the subscriptions.
            protected set
            {
                SetValue( LocaleParametersProperty, value );
            }
        }

        /// <summary>
        /// This and the following properties forward straight to TextControl and are not dependency
        /// properties; a Text set here is overwritten by the next UpdateText.
        /// </summary>
        public double LineHeight
        {
            get { return TextControl.LineHeight; }
            set { TextControl.LineHeight = value; }
        }
        public LineStackingStrategy LineStackingStrategy
        {
            get { return TextControl.LineStackingStrategy; }
            set { TextControl.LineStackingStrategy = value; }
        }
        public TextAlignment TextAlignment
        {
            get { return TextControl.TextAlignment; }
            set { TextControl.TextAlignment = value; }
        }
        public TextDecorationCollection TextDecorations
        {
            get { return TextControl.TextDecorations; }
            set { TextControl.TextDecorations = value; }
        }
        public string Text
        {
            get { return TextControl.Text; }
            set { TextControl.Text = value; }
        }
        public TextWrapping TextWrapping
        {
            get { return TextControl.TextWrapping; }
            set { TextControl.TextWrapping = value; }
        }

        private void OnLocalePropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Locale reports changes under a property name, and only a change named exactly as
            // this control's key refreshes the text.
            if ( e.PropertyName == LocaleKey )
            {
                UpdateText();
            }
        }

        private void OnParametersCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Added parameters join the grid and are watched, and removed ones leave the grid and
            // are unhooked; the text is then rebuilt once for the whole change.
            if ( e.NewItems != null )
            {
                for ( int i = 0; i < e.NewItems.Count; i++ )
                {
                    mGrid.Children.Add( (UserParameter)e.NewItems[ i ] );
                    ( (UserParameter)e.NewItems[ i ] ).PropertyChanged += OnParameterPropertyChanged;
                }
            }
            if ( e.OldItems != null )
            {
                for ( int i = 0; i < e.OldItems.Count; i++ )
                {
                    mGrid.Children.Remove( (UserParameter)e.OldItems[ i ] );
                    ( (UserParameter)e.OldItems[ i ] ).PropertyChanged -= OnParameterPropertyChanged;
                }
            }

            UpdateText();
        }

        private void OnParameterPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            UpdateText();
        }

        public static void OnDependencyPropertyLocaleChange( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            TextBlockLocale textBlock = (TextBlockLocale)d;
            Locale locale = (Locale)e.NewValue;

            // Detaches from the previous Locale first, so the old locale no longer drives this
            // control.
            if ( textBlock.mLocale != null )
            {
                textBlock.mLocale.PropertyChanged -= textBlock.OnLocalePropertyChanged;
            }
            if ( locale != null )
            {
                locale.PropertyChanged += textBlock.OnLocalePropertyChanged;
            }

            textBlock.mLocale = locale;

            // Setting Locale to null leaves the last text in place rather than blanking it.
            if ( locale != null )
            {
                textBlock.UpdateText();
            }
        }

        public static void OnDependencyPropertyLocaleKeyChange( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            TextBlockLocale textBlock = (TextBlockLocale)d;

            // UpdateText does nothing without a Locale, so a key set earlier takes effect when the
            // Locale arrives.
            if ( textBlock.Locale != null )
            {
                textBlock.UpdateText();
            }
        }

        public static void OnDependencyPropertyParametersChange( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            TextBlockLocale textBlock = (TextBlockLocale)d;
            Collection<UserParameter> parameters = (Collection<UserParameter>)e.NewValue;

            // Undoes everything done for the previous collection: removes its items from the grid
            // and drops both kinds of handler.
            if ( textBlock.mParameter != null )
            {
                for ( int i = 0; i < textBlock.mParameter.Count; i++ )
                {
                    textBlock.mGrid.Children.Remove( textBlock.mParameter[ i ] );
                    textBlock.mParameter[ i ].PropertyChanged -= textBlock.OnParameterPropertyChanged;
                }

                textBlock.mParameter.CollectionChanged -= textBlock.OnParametersCollectionChanged;
            }

            if ( parameters != null )
            {
                parameters.CollectionChanged += textBlock.OnParametersCollectionChanged;

                for ( int i = 0; i < parameters.Count; i++ )
                {
                    textBlock.mGrid.Children.Add( parameters[ i ] );
                    parameters[ i ].PropertyChanged += textBlock.OnParameterPropertyChanged;
                }
            }

            textBlock.mParameter = parameters;

            textBlock.UpdateText();
        }

        private void UpdateText()
        {
            if ( Locale != null )
            {
                string[] parameters = null;

                // An empty collection passes null to GetValue, not an empty array.
                if ( LocaleParameters != null && LocaleParameters.Count > 0 )
                {
                    parameters = new string[ LocaleParameters.Count ];

                    for ( int i = 0; i < LocaleParameters.Count; i++ )
                    {
                        // Non-string parameters become text through ToString; if that throws,
                        // including when Parameter is null, the entry stays null and is passed on
                        // that way.
                        if ( LocaleParameters[ i ].Parameter is string )
                        {
                            parameters[ i ] = (string)LocaleParameters[ i ].Parameter;
                        }
                        else
                        {
                            try
                            {
                                parameters[ i ] = LocaleParameters[ i ].Parameter.ToString();
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                string desc = Locale.GetValue( LocaleKey, parameters );

                if ( desc != null )
                {
                    // Turns the two characters backslash and n in the stored text into a real line
                    // break, so "A\nB" in a resource shows on two lines.
                    TextControl.Text = desc.Replace( "\\n", "\n" );
                }
                else
                {
                    // A missing key, or any null from GetValue, shows an empty text block.
                    TextControl.Text = "";
                }
            }
        }

        public TextBlockLocale() : base()
        {
            TextControl = new TextBlock();
            // This runs the parameters change callback before mGrid is created; the new collection
            // is empty and mParameter is still null, so neither loop reaches mGrid.
            LocaleParameters = new Collection<UserParameter>();

            mGrid = new Grid();
            // With the grid as Content, parameter objects sit next to the text block.
            Content = mGrid;
            mGrid.Children.Add( TextControl );
        }
    }
}
