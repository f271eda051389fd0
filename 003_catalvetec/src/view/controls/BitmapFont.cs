/*
 * Renders a string as a Canvas of per-character tiles cut from a bitmap font sprite. Setting
 * Source builds or copies a Sprite and remaps its frames so that frame index equals character
 * code. Every property change re-runs Update, which clears the children and lays out one tile per
 * character. Update wraps words at the text area width, stops at the area height, and aligns each
 * line. The measuring helpers GetWidth, GetHeight and GetMaxWidth share that layout model to work
 * out the alignment offsets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace ca.talvetec.view.controls
{
	public class BitmapFont : Canvas
	{
		/// <summary>
		/// Accepts a string (loads a new sprite), a Sprite (copied, then remapped) or another
		/// BitmapFont (shares its sprite and copies its settings); any other value is ignored.
		/// </summary>
		public static readonly DependencyProperty SourceProperty
			= DependencyProperty.Register( "Source", typeof( object ), typeof( BitmapFont ),
				new PropertyMetadata( new PropertyChangedCallback( SourceDependencyChanged ) ) );
		/// <summary>
		/// Typed as object so non-string values can be bound; TextDependencyChanged turns them into
		/// mText.
		/// </summary>
		public static readonly DependencyProperty TextProperty
			= DependencyProperty.Register( "Text", typeof( object ), typeof( BitmapFont ),
				new PropertyMetadata( "", new PropertyChangedCallback( TextDependencyChanged ) ) );
		public static readonly DependencyProperty KernProperty
			= DependencyProperty.Register( "Kern", typeof( double ), typeof( BitmapFont ),
				new PropertyMetadata( 0.0, new PropertyChangedCallback( DependencyChanged ) ) );
		public static readonly DependencyProperty LeadProperty
			= DependencyProperty.Register( "Lead", typeof( double ), typeof( BitmapFont ),
				new PropertyMetadata( 0.0, new PropertyChangedCallback( DependencyChanged ) ) );
		public static readonly DependencyProperty FontScaleProperty
			= DependencyProperty.Register("FontScale", typeof(Point), typeof(BitmapFont),
				new PropertyMetadata(new Point(1.0, 1.0), new PropertyChangedCallback(DependencyChanged)));
		public static readonly DependencyProperty PasswordedProperty
			= DependencyProperty.Register( "Passworded", typeof( bool ), typeof( BitmapFont ),
				new PropertyMetadata( false, new PropertyChangedCallback( DependencyChanged ) ) );
		public static readonly DependencyProperty PasswordCharProperty
			= DependencyProperty.Register( "PasswordChar", typeof( char ), typeof( BitmapFont ),
				new PropertyMetadata( '*', new PropertyChangedCallback( DependencyChanged ) ) );
		public static readonly DependencyProperty TextHorizontalAlignmentProperty
			= DependencyProperty.Register( "TextHorizontalAlignment", typeof( HorizontalAlignment ), typeof( BitmapFont ),
				new PropertyMetadata( HorizontalAlignment.Left, new PropertyChangedCallback( DependencyChanged ) ) );
		public static readonly DependencyProperty TextVerticalAlignmentProperty
			= DependencyProperty.Register( "TextVerticalAlignment", typeof( VerticalAlignment ), typeof( BitmapFont ),
				new PropertyMetadata( VerticalAlignment.Top, new PropertyChangedCallback( DependencyChanged ) ) );
		public static readonly DependencyProperty TextAreaWidthProperty
			= DependencyProperty.Register( "TextAreaWidth", typeof( double ), typeof( BitmapFont ),
				new PropertyMetadata( 0.0, new PropertyChangedCallback( DependencyChanged ) ) );
		public static readonly DependencyProperty TextAreaHeightProperty
			= DependencyProperty.Register( "TextAreaHeight", typeof( double ), typeof( BitmapFont ),
				new PropertyMetadata( 0.0, new PropertyChangedCallback( DependencyChanged ) ) );

		/// <summary>
		/// The frame list is indexed by character code once OnSpriteLoaded has run; a BitmapFont
		/// used as Source shares this same instance rather than copying it.
		/// </summary>
		private Sprite mSprite;
		/// <summary>
		/// The text Update lays out, with literal backslash-n pairs already turned into newlines;
		/// null means nothing is drawn.
		/// </summary>
		private string mText;

		/// <summary>
		/// Rebuilds the frame list as exactly 256 entries so GetFrame(charCode) works directly,
		/// e.g. 'A' is looked up by the name "A", then by "65". Codes with no frame get a dummy
		/// with X of -1 sized like the original first frame, which Update skips drawing but still
		/// advances past. Sprites that already have 256 or more frames are left as they are. If the
		/// first frame is null, missing codes stay null. The text is then drawn again, since it may
		/// have been set before the sprite was ready.
		/// </summary>
		private void OnSpriteLoaded( object sender )
		{
			Sprite sprite = (Sprite)sender;
			if( sprite.Frame.Count < 256 )
			{
				SpriteFrame frame = sprite.GetFrame( 0 );
				SpriteFrame dummyFrame = null;
				if(frame != null)
				{
					dummyFrame = new SpriteFrame(null, -1, -1, frame.Width, frame.Height);
				}
				List<SpriteFrame> newFrame = new List<SpriteFrame>();
				for( int i = 0; i < 256; ++i )
				{
					SpriteFrame charFrame = sprite.GetFrame( ((char)i).ToString() );
					if( charFrame == null )
					{
						charFrame = sprite.GetFrame( i.ToString() );
					}
					if( charFrame != null )
					{
						newFrame.Add( charFrame );
					}
					else
					{
						newFrame.Add( dummyFrame );
					}
				}
				sprite.Frame = newFrame;
			}
			Update();
		}

		/// <summary>
		/// A string source loads the sprite and remaps it in the OnLoad callback, while a Sprite
		/// source is remapped at once. In the BitmapFont branch each assignment triggers Update,
		/// and Text is copied last so the final layout uses all the copied settings.
		/// </summary>
		private static void SourceDependencyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			BitmapFont font = (BitmapFont)sender;
			if( e.NewValue is string )
			{
				font.mSprite = new Sprite();
				font.mSprite.OnLoad += new Sprite.OnLoadDelegate( font.OnSpriteLoaded );
				font.mSprite.Source = e.NewValue;
			}
			else if( e.NewValue is Sprite )
			{
				font.mSprite = new Sprite( (Sprite)e.NewValue );
				font.OnSpriteLoaded( font.mSprite );
			}
			else if( e.NewValue is BitmapFont )
			{
				BitmapFont newFont = (BitmapFont)e.NewValue;
				font.mSprite = newFont.mSprite;
				font.Kern = newFont.Kern;
				font.Lead = newFont.Lead;
				font.FontScale = newFont.FontScale;
				font.Passworded = newFont.Passworded;
				font.PasswordChr = newFont.PasswordChr;
				font.TextHorizontalAlignment = newFont.TextHorizontalAlignment;
				font.TextVerticalAlignment = newFont.TextVerticalAlignment;
				font.TextAreaWidth = newFont.TextAreaWidth;
				font.TextAreaHeight = newFont.TextAreaHeight;
				font.Text = newFont.Text;
			}
		}

		private static void TextDependencyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			BitmapFont font = (BitmapFont)sender;
			if(font != null)
			{
				if(e.NewValue != null)
				{
					if(e.NewValue is string)
					{
						// Turns the two-character sequence backslash-n into a real newline, so
						// strings written as plain text can still break lines.
						font.mText = ((string)e.NewValue).Replace("\\n", "\n");
					}
					else
					{
						// If ToString throws, mText keeps its previous value, and Update still
						// runs.
						try
						{
							font.mText = e.NewValue.ToString();
						}
						catch {}
					}
				}
				else
				{
					font.mText = null;
				}
				font.Update();
			}
		}
		
		/// <summary>
		/// Shared by every layout property: any change simply redraws everything.
		/// </summary>
		private static void DependencyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			BitmapFont font = (BitmapFont)sender;
			if( font != null )
			{
				font.Update();
			}
		}

		/// <summary>
		/// Source of the bitmap
		/// </summary>
		public object Source
		{
			set{SetValue( SourceProperty, value );}
			get{return GetValue( SourceProperty );}
		}
		/// <summary>
		/// Text of the bitmap
		/// </summary>
		public string Text
		{
			set{SetValue( TextProperty, value );}
			get{return Convert.ToString( GetValue( TextProperty ) );}
		}
		/// <summary>
		/// Character kern of the bitmap font (how far to leave between each character)
		/// </summary>
		public double Kern
		{
			set{SetValue( KernProperty, value );}
			get{return (double)GetValue( KernProperty );}
		}
		/// <summary>
		/// Character lead of the bitmap font (how far to leave between each line)
		/// </summary>
		public double Lead
		{
			set{SetValue( LeadProperty, value );}
			get{return (double)GetValue( LeadProperty );}
		}
		/// <summary>
		/// Scale of the bitmap font
		/// </summary>
		public Point FontScale
		{
			set{SetValue( FontScaleProperty, value );}
			get{return (Point)GetValue( FontScaleProperty );}
		}
		/// <summary>
		/// Indicates whether or not to display the Text property as passworded input
		/// </summary>
		public bool Passworded
		{
			set{SetValue( PasswordedProperty, value );}
			get{return (bool)GetValue( PasswordedProperty );}
		}
		/// <summary>
		/// Specifies the charaed used as the password mask
		/// </summary>
		public char PasswordChr
		{
			set{SetValue( PasswordCharProperty, value );}
			get{return (char)GetValue( PasswordCharProperty );}
		}
		/// <summary>
		/// Specifies the horizontal alignment of the text
		/// </summary>
		public HorizontalAlignment TextHorizontalAlignment
		{
			set{SetValue( TextHorizontalAlignmentProperty, value );}
			get{return (HorizontalAlignment)GetValue( TextHorizontalAlignmentProperty );}
		}
		/// <summary>
		/// Specifies the vertical alignment of the text
		/// </summary>
		public VerticalAlignment TextVerticalAlignment
		{
			set{SetValue( TextVerticalAlignmentProperty, value );}
			get{return (VerticalAlignment)GetValue( TextVerticalAlignmentProperty );}
		}
		/// <summary>
		/// Specifies the pixel width of the area the text will be placed within, 0 indicates no line wrapping
		/// </summary>
		public double TextAreaWidth
		{
			set{SetValue( TextAreaWidthProperty, value );}
			get{return (double)GetValue( TextAreaWidthProperty );}
		}
		/// <summary>
		/// Specifies the pixel height of the area the text will be placed within, 0 indicates no height clipping
		/// </summary>
		public double TextAreaHeight
		{
			set{SetValue( TextAreaHeightProperty, value );}
			get{return (double)GetValue( TextAreaHeightProperty );}
		}

		public BitmapFont()
		{
		}
		/// <summary>
		/// Goes through the BitmapFont branch of SourceDependencyChanged, which shares the sprite
		/// and copies all settings and the text.
		/// </summary>
		public BitmapFont( BitmapFont font )
		{
			Source = font;
		}
		/// <summary>
		/// Returns the frame width scaled by FontScale.X, or 0 when there is no sprite or no frame
		/// for that code.
		/// </summary>
		public double GetWidth( int index )
		{
			if( mSprite != null )
			{
				SpriteFrame frame = mSprite.GetFrame( index );
				if( frame != null )
				{
					return frame.Width * FontScale.X;
				}
			}
			return 0;
		}
		/// <summary>
		/// Measures only the first line: it stops at a newline and, when maxWidth is positive,
		/// before the first whole word that would overflow. Example, with every glyph 10 wide, kern
		/// 0 and maxWidth 50: for "ab cdef", "ab" gives 20 and the space gives 30, then "cdef"
		/// would reach 70, so it returns 30. A trailing space's width is included in the result.
		/// </summary>
		public double GetWidth( string text, double maxWidth )
		{
			double kern = Kern;
			double width = 0;
			for( int i = 0; i < text.Length; ++i )
			{
				if( text[i] == '\n' ) //explicit line wrap
				{
					break;
				}
				else if( maxWidth > 0 )
				{
					double wordLength = 0;
					if( text[i] == ' ' ) //simple spacing
					{
						wordLength += GetWidth( (int)text[i] ) + kern;
					}
					else
					{
						int _i;
						for( _i = i; _i < text.Length; ++_i )
						{
							if( text[_i] == ' ' || text[_i] == '\n' )
							{
								// Steps back one so the outer loop's increment lands on the space
								// or newline, which is then handled in its own pass.
								_i--; //we want the next line to start with the current word
								break;
							}
							wordLength += GetWidth( (int)text[_i] ) + kern;
						}
						i = _i;
					}
					//break if next word will push text width over max width
					if( width + wordLength > maxWidth )
					{
						return width;
					}
					width += wordLength;
				}
				else
				{
					width += GetWidth( (int)text[i] ) + kern;
				}
			}
			return width;
		}
		public double GetHeight( int index )
		{
			if( mSprite != null )
			{
				SpriteFrame frame = mSprite.GetFrame( index );
				if( frame != null )
				{
					return frame.Height * FontScale.Y;
				}
			}
			return 0;
		}
		/// <summary>
		/// Counts lines as the first line height plus one height and lead for each newline or wrap,
		/// e.g. "a\nb" with line height 20 and lead 4 gives 44. Line height always comes from index
		/// 0, not from each glyph.
		/// </summary>
		public double GetHeight( string text, double maxWidth )
		{
			//also update this when updating GetWidth( string, double )
			double kern = Kern;
			double lead = Lead;
			double height = GetHeight( 0 );
			double width = 0;
			double wordLength;
			for( int i = 0; i < text.Length; ++i )
			{
				if( text[i] == '\n' )
				{
					width = 0;
					height += GetHeight( 0 ) + lead;
				}
				else if( maxWidth > 0 )
				{
					width += GetWidth( (int)text[i] ) + kern;
					// Breaks a word that is wider than the whole line character by character.
					if( width > maxWidth )
					{
						width = 0;
						height += GetHeight( 0 ) + lead;
					}
					else if( text[i] == ' ' )
					{
						wordLength = 0;
						int _i;
						// Looks ahead at the word after this space; if it would not fit, the line
						// breaks here, matching Update's look-ahead.
						for( _i = i + 1; _i < text.Length; ++_i ) //count the next word
						{
							if( text[_i] == ' ' || text[_i] == '\n' ) //count next word
							{
								break;
							}
							wordLength += GetWidth( (int)text[_i] ) + kern;
						}
						if( width + wordLength > maxWidth )
						{
							width = 0;
							height += GetHeight( 0 ) + lead;
						}
						else
						{
							width += wordLength;
						}
						// Skips the word just measured; the loop's increment resumes at the next
						// space or newline.
						i = _i - 1;
					}
				}
			}
			return height;
		}
		/// <summary>
		/// Returns the widest line split only on explicit newlines, with no wrapping; each
		/// character adds its scaled width plus kern.
		/// </summary>
		public double GetMaxWidth( string text )
		{
			double maxWidth = 0;
			double width = 0;
			double kern = Kern;
			for( int i = 0; i < text.Length; ++i )
			{
				if( text[i] == '\n' )
				{
					if( width > maxWidth )
					{
						maxWidth = width;
					}
					width = 0;
				}
				else
				{
					width += GetWidth( (int)text[i] ) + kern;
				}
			}
			if( width > maxWidth )
			{
				maxWidth = width;
			}
			return maxWidth;
		}
		public virtual void Update()
		{
			// Every tile is rebuilt from scratch on each change, so the cost grows with the text
			// length.
			Children.Clear();

			if( mSprite != null && mText != null )
			{
				double calcWidth = 0;
				double calcHeight = 0;
				double startX = 0;
				double startY = 0;
				double textAreaWidth = TextAreaWidth;
				double textAreaHeight = TextAreaHeight;

				//calculate text width for alignment within an unspecified width
				if( textAreaWidth == 0 && TextHorizontalAlignment != HorizontalAlignment.Left )
				{
					// With no area width, right and center alignment use the widest line as the
					// area, so lines line up against each other.
					textAreaWidth = GetMaxWidth( mText );
				}

				double kern = Kern;
				double lead = Lead;
				Point fontScale = FontScale;
				double x = startX;
				double y = startY;
				//create font area
				ca.talvetec.math.Point spaceSize = new ca.talvetec.math.Point();
				// The size of index 0 is the threshold below which the area counts as too small
				// for wrapping or alignment.
				SpriteFrame spaceFrame = mSprite.GetFrame( 0 );
				if( spaceFrame != null )
				{
					spaceSize.x = spaceFrame.Width;
					spaceSize.y = spaceFrame.Height;
				}

				int charCode = 0;
				int length = mText.Length;

				double minX = 0;
				double minY = 0;
				double maxX = minX + textAreaWidth;
				double maxY = minY + textAreaHeight;

				double alignToX = GetHorizontalAlignment( mText, minX, textAreaWidth );
				double alignToY = GetVerticalAlignment( mText, minY, textAreaHeight );

				if( textAreaWidth <= spaceSize.x ) // if area is too small to align
				{
					// Disables wrapping by using a bound that x will not reach in practice; x
					// stays at 0, so no alignment is applied.
					maxX = 8388607.0;
				}
				else
				{
					x = alignToX;
				}
				if( textAreaHeight <= spaceSize.y )
				{
					maxY = 8388607.0;
				}
				else
				{
					y = alignToY;
				}

				bool passworded = Passworded;

				//average height of the font
				spaceSize.y = GetHeight( 0 );
				// When masked, every character is drawn as PasswordChr, and the newline and word
				// look-ahead logic is skipped, so the mask runs as one line that wraps per
				// character.
				if( passworded )
				{
					charCode = (int)PasswordChr;
					spaceSize.x = GetWidth( charCode );
				}

				Canvas canvas;
				SpriteFrame frame;
				for( int i = 0; i < length; ++i )
				{
					double wordLength;
					if( !passworded )
					{
						charCode = (int)mText[i];
						spaceSize.x = GetWidth( charCode );
						if( charCode == '\n' ) //look for explicit newline character
						{
							// Realigns using only the text after the newline, since GetWidth
							// measures just its first line.
							x = GetHorizontalAlignment( mText.Substring( i + 1 ), minX, textAreaWidth );
							y += spaceSize.y + lead;
							if( y + spaceSize.y > maxY ) //break if we're past the max area
							{
								break;
							}
							continue;
						}
						// Look-ahead after a space: if the next word overflows, x is pushed to
						// maxX so that advancing past this space forces a wrap. Example: with maxX
						// 50, x 30 and a next word 40 wide, 70 > 50, so the word starts a new
						// line.
						if( charCode == ' ' && i + 1 < mText.Length )
						{
							if(mText[i + 1] != '\n')
							{
								wordLength = 0.0;
								for( int j = i + 1; j < mText.Length; ++j )
								{
									if( mText[j] == ' ' || mText[j] == '\n')
									{
										break;
									}
									// Passes 0 as maxWidth so each character is measured without
									// wrapping.
									wordLength += GetWidth( mText[j].ToString(), 0 );
								}
								if( x + wordLength > maxX )
								{
									x = maxX;
								}
							}
						}
					}
					//look up the font data for the given char
					frame = mSprite.GetFrame( charCode );
					if( frame != null )
					{
						// An X of -1 marks the dummy frames made by OnSpriteLoaded; they are not
						// drawn but still take up space.
						if( frame.X != -1 ) // ignore zero width characters
						{
							canvas = new Canvas();
							canvas.Width = frame.Width;
							canvas.Height = frame.Height;
							canvas.SetValue( Canvas.LeftProperty, x );
							canvas.SetValue( Canvas.TopProperty, y );
							canvas.Background = mSprite.GetBrush( charCode );
							canvas.RenderTransform = new System.Windows.Media.ScaleTransform() { ScaleX = fontScale.X, ScaleY = fontScale.Y };
							Children.Add( canvas );
						}
						// The extent is tracked from scaled frame sizes at the current position
						// and becomes the control's Width and Height.
						if( x + frame.Width * fontScale.X > calcWidth )
						{
							calcWidth = x + frame.Width * fontScale.X;
						}
						if( y + frame.Height * fontScale.Y > calcHeight )
						{
							calcHeight = y + frame.Height * fontScale.Y;
						}
						
						// Advances by the scaled glyph width, or the mask glyph's width, plus
						// kern.
						x += spaceSize.x + kern;
						if( x > maxX ) //wrap character for correct line width
						{
							x = GetHorizontalAlignment( mText.Substring( i + 1 ), minX, textAreaWidth );
							y += spaceSize.y + lead;
							if( y + spaceSize.y > maxY ) //break if we're past the max area
							{
								break;
							}
							//quickly move past spaces
							if( i + 1 < mText.Length && mText[i+1] == ' ' )
							{
								++i;
							}
						}
					}
				}
				Width = calcWidth;
				Height = calcHeight;
			}
		}
		private double GetHorizontalAlignment( string text, double x, double w )
		{
			if(TextHorizontalAlignment == HorizontalAlignment.Center )
			{
				double width = GetWidth( text, w );
				if( width < w )
				{
					x += (w - width) * 0.5;
				}
			}
			else if( TextHorizontalAlignment == HorizontalAlignment.Right )
			{
				double width = GetWidth( text, w );
				if( width < w )
				{
					//pad 1px
					x += (w - width) - 1;
				}
			}
			return x;
		}
		/// <summary>
		/// Uses the full wrapped height of the text at the TextAreaWidth property. Example, with h
		/// 100 and a height of 44: Center returns y+28 and Bottom returns y+56.
		/// </summary>
		private double GetVerticalAlignment( string text, double y, double h )
		{
			if( TextVerticalAlignment == VerticalAlignment.Center )
			{
				return y + h * 0.5 - GetHeight( text, TextAreaWidth ) * 0.5;
			}
			else if( TextVerticalAlignment == VerticalAlignment.Bottom )
			{
				return y + h - GetHeight( text, TextAreaWidth );
			}
			return y;
		}
	}
}
