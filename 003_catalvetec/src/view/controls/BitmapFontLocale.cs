/*
 * A BitmapFont whose Text follows a Locale: Text is Locale.GetValue(LocaleKey, parameters), with
 * the parameters taken from LocaleParameters. As in TextBlockLocale, the text is filled again when
 * the Locale, the key, the parameter list or one parameter's value changes, or when the Locale
 * raises PropertyChanged for the key. BitmapFont.Update clears the Canvas children on every
 * redraw, so the parameters cannot be hosted as children the way TextBlockLocale hosts them in
 * its Grid; instead each parameter with no DataContext of its own has its DataContext bound to
 * this font's.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using ca.talvetec.data;

namespace ca.talvetec.view.controls
{
	public class BitmapFontLocale : BitmapFont
	{
		/// <summary>
		/// DependencyProprerty for the Locale property.
		/// </summary>
		public static readonly DependencyProperty LocaleProperty
			= DependencyProperty.Register( "Locale", typeof( Locale ), typeof( BitmapFontLocale ),
				new PropertyMetadata( new PropertyChangedCallback( OnDependencyPropertyLocaleChange ) ) );
		/// <summary>
		/// DependencyProprerty for the LocaleKey property.
		/// </summary>
		public static readonly DependencyProperty LocaleKeyProperty
			= DependencyProperty.Register( "LocaleKey", typeof( string ), typeof( BitmapFontLocale ),
				new PropertyMetadata( new PropertyChangedCallback( OnDependencyPropertyLocaleKeyChange ) ) );
		/// <summary>
		/// DependencyProprerty for the LocaleParameters property; the constructor sets it, so it is
		/// never null.
		/// </summary>
		public static readonly DependencyProperty LocaleParametersProperty
			= DependencyProperty.Register( "LocaleParameters", typeof( Collection<UserParameter> ), typeof( BitmapFontLocale ),
				new PropertyMetadata( new PropertyChangedCallback( OnDependencyPropertyParametersChange ) ) );

		private Locale mLocale;
		private Collection<UserParameter> mParameter;
		/// <summary>
		/// The parameters whose PropertyChanged is hooked. Collection.Clear reports a Reset with no
		/// old items, so the hooked ones are kept here to be unhooked.
		/// </summary>
		private List<UserParameter> mHookedParameter;

		/// <summary>
		/// Gets or Sets the Locale
		/// </summary>
		public Locale Locale
		{
			set{SetValue( LocaleProperty, value );}
			get{return (Locale)GetValue( LocaleProperty );}
		}
		/// <summary>
		/// Gets or Sets the string keyword that maps into the Locale
		/// </summary>
		public string LocaleKey
		{
			set{SetValue( LocaleKeyProperty, value );}
			get{return (string)GetValue( LocaleKeyProperty );}
		}
		/// <summary>
		/// Gets the user parameters, which replace the numbered placeholders of the Locale string
		/// in order.
		/// </summary>
		public Collection<UserParameter> LocaleParameters
		{
			protected set{SetValue( LocaleParametersProperty, value );}
			get{return (Collection<UserParameter>)GetValue( LocaleParametersProperty );}
		}

		private void OnLocalePropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if( e.PropertyName == LocaleKey )
			{
				UpdateText();
			}
		}

		private void OnParametersCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			HookParameters();
			UpdateText();
		}

		private void OnParameterPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			UpdateText();
		}

		private static void OnDependencyPropertyLocaleChange( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			BitmapFontLocale font = (BitmapFontLocale)sender;
			Locale locale = (Locale)e.NewValue;

			if( font.mLocale != null )
			{
				font.mLocale.PropertyChanged -= font.OnLocalePropertyChanged;
			}
			if( locale != null )
			{
				locale.PropertyChanged += font.OnLocalePropertyChanged;
			}

			font.mLocale = locale;

			if( locale != null )
			{
				font.UpdateText();
			}
		}

		private static void OnDependencyPropertyLocaleKeyChange( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			BitmapFontLocale font = (BitmapFontLocale)sender;

			if( font.Locale != null )
			{
				font.UpdateText();
			}
		}

		private static void OnDependencyPropertyParametersChange( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			BitmapFontLocale font = (BitmapFontLocale)sender;
			Collection<UserParameter> parameters = (Collection<UserParameter>)e.NewValue;

			if( font.mParameter != null )
			{
				font.mParameter.CollectionChanged -= font.OnParametersCollectionChanged;
			}
			if( parameters != null )
			{
				parameters.CollectionChanged += font.OnParametersCollectionChanged;
			}

			font.mParameter = parameters;

			font.HookParameters();
			font.UpdateText();
		}

		/// <summary>
		/// Unhooks every parameter hooked before, then hooks the ones now in mParameter.
		/// </summary>
		private void HookParameters()
		{
			for( int i = 0; i < mHookedParameter.Count; ++i )
			{
				UserParameter parameter = mHookedParameter[i];
				parameter.PropertyChanged -= OnParameterPropertyChanged;

				BindingExpression binding = parameter.ReadLocalValue( FrameworkElement.DataContextProperty ) as BindingExpression;
				if( binding != null && binding.ParentBinding.Source == this )
				{
					parameter.ClearValue( FrameworkElement.DataContextProperty );
				}
			}
			mHookedParameter.Clear();

			if( mParameter != null )
			{
				for( int i = 0; i < mParameter.Count; ++i )
				{
					UserParameter parameter = mParameter[i];

					if( parameter.ReadLocalValue( FrameworkElement.DataContextProperty ) == DependencyProperty.UnsetValue )
					{
						Binding binding = new Binding( "DataContext" );
						binding.Source = this;
						parameter.SetBinding( FrameworkElement.DataContextProperty, binding );
					}

					parameter.PropertyChanged += OnParameterPropertyChanged;
					mHookedParameter.Add( parameter );
				}
			}
		}

		/// <summary>
		/// The same fill as TextBlockLocale.UpdateText; BitmapFont turns the "\n" pairs of the
		/// result into newlines when Text is set.
		/// </summary>
		private void UpdateText()
		{
			if( Locale != null )
			{
				string[] parameters = null;

				if( LocaleParameters != null && LocaleParameters.Count > 0 )
				{
					parameters = new string[ LocaleParameters.Count ];

					for( int i = 0; i < LocaleParameters.Count; i++ )
					{
						if( LocaleParameters[ i ].Parameter is string )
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

				if( desc != null )
				{
					Text = desc;
				}
				else
				{
					Text = "";
				}
			}
		}

		public BitmapFontLocale()
		{
			mHookedParameter = new List<UserParameter>();
			LocaleParameters = new Collection<UserParameter>();
		}
	}
}
