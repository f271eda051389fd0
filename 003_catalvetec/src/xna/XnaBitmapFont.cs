/*
 * Draws text with a SpriteBatch from a sprite sheet of glyphs: the glyph for character code c is
 * frame c. A sheet with fewer than 256 frames is remapped so that this holds, looking each code up
 * by its character name, then by its number (as view/controls/BitmapFont does); codes without a
 * glyph get a blank frame that takes up space but draws nothing. The layout follows BitmapFont:
 * words wrap at TextAreaWidth (0 means no wrapping), lines stop at TextAreaHeight, and each line
 * is aligned inside the area (0 left/top, 1 centre, 2 right/bottom).
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.resource;
using ca.talvetec.xna.ui;

namespace ca.talvetec.xna
{
	public class XnaBitmapFont : XnaSprite
	{
		/// <summary>
		/// Scale of the glyphs; x and y are used.
		/// </summary>
		public ca.talvetec.math.Point FontScale;

		/// <summary>
		/// Extra space between characters.
		/// </summary>
		public float Kern;

		/// <summary>
		/// Extra space between lines.
		/// </summary>
		public float Lead;

		/// <summary>
		/// Draws every character as PasswordChr.
		/// </summary>
		public bool Passworded;
		public char PasswordChr;

		public string Text;

		/// <summary>
		/// Width of the area the text is placed in; 0 means no line wrapping.
		/// </summary>
		public double TextAreaWidth;

		/// <summary>
		/// Height of the area the text is placed in; 0 means no height clipping.
		/// </summary>
		public double TextAreaHeight;

		public int TextHorizontalAlignment;
		public int TextVerticalAlignment;

		//---------------------------------------------------------

		/// <summary>
		/// Builds a font from a sprite sheet of glyphs.
		/// </summary>
		public XnaBitmapFont(XnaSprite source)
			: base(source)
		{
			FontScale = new ca.talvetec.math.Point(1.0, 1.0);
			Kern = 0;
			Lead = 0;
			Passworded = false;
			PasswordChr = '*';
			Text = null;
			TextAreaWidth = 0;
			TextAreaHeight = 0;
			TextHorizontalAlignment = (int)HorizontalAlignment.Left;
			TextVerticalAlignment = (int)VerticalAlignment.Top;

			if (Frame.Count < 256)
			{
				SpriteFrame frame = GetFrame(0);
				SpriteFrame dummyFrame = null;
				if (frame != null)
				{
					dummyFrame = new SpriteFrame(null, -1, -1, frame.Width, frame.Height);
				}

				// A new list, so the source sprite keeps its own frames.
				List<SpriteFrame> newFrame = new List<SpriteFrame>();
				for (int i = 0; i < 256; ++i)
				{
					SpriteFrame charFrame = GetFrame(((char)i).ToString());
					if (charFrame == null)
					{
						charFrame = GetFrame(i.ToString());
					}
					newFrame.Add(charFrame != null ? charFrame : dummyFrame);
				}
				Frame = newFrame;
			}
		}

		/// <summary>
		/// Copies a font: it shares the glyphs and takes over every setting and the text.
		/// </summary>
		public XnaBitmapFont(XnaBitmapFont font)
			: base(font)
		{
			FontScale = new ca.talvetec.math.Point(font.FontScale);
			Kern = font.Kern;
			Lead = font.Lead;
			Passworded = font.Passworded;
			PasswordChr = font.PasswordChr;
			Text = font.Text;
			TextAreaWidth = font.TextAreaWidth;
			TextAreaHeight = font.TextAreaHeight;
			TextHorizontalAlignment = font.TextHorizontalAlignment;
			TextVerticalAlignment = font.TextVerticalAlignment;
		}

		//---------------------------------------------------------

		/// <summary>
		/// Sets the text; the two characters backslash and n become a line break.
		/// </summary>
		public void SetText(string text)
		{
			Text = text != null ? text.Replace("\\n", "\n") : null;
		}

		/// <summary>
		/// Scaled width of the glyph for a character code, 0 without one.
		/// </summary>
		private double GetWidth(int index)
		{
			SpriteFrame frame = GetFrame(index);
			if (frame != null)
			{
				return frame.Width * FontScale.x;
			}
			return 0;
		}

		/// <summary>
		/// Width of the first line, stopping before the first whole word that would pass maxWidth
		/// when maxWidth is positive.
		/// </summary>
		private double GetWidth(string text, double maxWidth)
		{
			double width = 0;
			for (int i = 0; i < text.Length; ++i)
			{
				if (text[i] == '\n')
				{
					break;
				}
				else if (maxWidth > 0)
				{
					double wordLength = 0;
					if (text[i] == ' ')
					{
						wordLength += GetWidth(text[i]) + Kern;
					}
					else
					{
						int j;
						for (j = i; j < text.Length; ++j)
						{
							if (text[j] == ' ' || text[j] == '\n')
							{
								j--;
								break;
							}
							wordLength += GetWidth(text[j]) + Kern;
						}
						i = j;
					}
					if (width + wordLength > maxWidth)
					{
						return width;
					}
					width += wordLength;
				}
				else
				{
					width += GetWidth(text[i]) + Kern;
				}
			}
			return width;
		}

		private double GetHeight(int index)
		{
			SpriteFrame frame = GetFrame(index);
			if (frame != null)
			{
				return frame.Height * FontScale.y;
			}
			return 0;
		}

		/// <summary>
		/// Height of the text wrapped at maxWidth: one line height, plus a line height and the lead
		/// for each line break.
		/// </summary>
		private double GetHeight(string text, double maxWidth)
		{
			double height = GetHeight(0);
			double width = 0;
			for (int i = 0; i < text.Length; ++i)
			{
				if (text[i] == '\n')
				{
					width = 0;
					height += GetHeight(0) + Lead;
				}
				else if (maxWidth > 0)
				{
					width += GetWidth(text[i]) + Kern;
					if (width > maxWidth)
					{
						width = 0;
						height += GetHeight(0) + Lead;
					}
					else if (text[i] == ' ')
					{
						double wordLength = 0;
						int j;
						for (j = i + 1; j < text.Length; ++j)
						{
							if (text[j] == ' ' || text[j] == '\n')
							{
								break;
							}
							wordLength += GetWidth(text[j]) + Kern;
						}
						if (width + wordLength > maxWidth)
						{
							width = 0;
							height += GetHeight(0) + Lead;
						}
						else
						{
							width += wordLength;
						}
						i = j - 1;
					}
				}
			}
			return height;
		}

		/// <summary>
		/// Width of the widest line, split on line breaks only.
		/// </summary>
		private double GetMaxWidth(string text)
		{
			double maxWidth = 0;
			double width = 0;
			for (int i = 0; i < text.Length; ++i)
			{
				if (text[i] == '\n')
				{
					if (width > maxWidth)
					{
						maxWidth = width;
					}
					width = 0;
				}
				else
				{
					width += GetWidth(text[i]) + Kern;
				}
			}
			if (width > maxWidth)
			{
				maxWidth = width;
			}
			return maxWidth;
		}

		private double GetHorizontalAlignment(string text, double x, double w)
		{
			if (TextHorizontalAlignment == (int)HorizontalAlignment.Centre)
			{
				double width = GetWidth(text, w);
				if (width < w)
				{
					x += (w - width) * 0.5;
				}
			}
			else if (TextHorizontalAlignment == (int)HorizontalAlignment.Right)
			{
				double width = GetWidth(text, w);
				if (width < w)
				{
					//pad 1px
					x += (w - width) - 1;
				}
			}
			return x;
		}

		private double GetVerticalAlignment(string text, double y, double h)
		{
			if (TextVerticalAlignment == (int)VerticalAlignment.Centre)
			{
				return y + h * 0.5 - GetHeight(text, TextAreaWidth) * 0.5;
			}
			else if (TextVerticalAlignment == (int)VerticalAlignment.Bottom)
			{
				return y + h - GetHeight(text, TextAreaWidth);
			}
			return y;
		}

		//---------------------------------------------------------

		/// <summary>
		/// Draws the text at Position, one glyph per character.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch)
		{
			if (Texture == null || Text == null)
			{
				return;
			}

			string text = Text;
			double textAreaWidth = TextAreaWidth;
			double textAreaHeight = TextAreaHeight;

			// Without an area width, centred and right-aligned lines line up on the widest line.
			if (textAreaWidth == 0 && TextHorizontalAlignment != (int)HorizontalAlignment.Left)
			{
				textAreaWidth = GetMaxWidth(text);
			}

			double x = 0;
			double y = 0;

			double spaceWidth = 0;
			double spaceHeight = 0;
			SpriteFrame spaceFrame = GetFrame(0);
			if (spaceFrame != null)
			{
				spaceWidth = spaceFrame.Width;
				spaceHeight = spaceFrame.Height;
			}

			double minX = 0;
			double maxX = minX + textAreaWidth;
			double maxY = textAreaHeight;

			// An area smaller than a glyph is neither wrapped nor aligned.
			if (textAreaWidth <= spaceWidth)
			{
				maxX = 8388607.0;
			}
			else
			{
				x = GetHorizontalAlignment(text, minX, textAreaWidth);
			}
			if (textAreaHeight <= spaceHeight)
			{
				maxY = 8388607.0;
			}
			else
			{
				y = GetVerticalAlignment(text, 0, textAreaHeight);
			}

			spaceHeight = GetHeight(0);

			int charCode = 0;
			if (Passworded)
			{
				charCode = PasswordChr;
				spaceWidth = GetWidth(charCode);
			}

			Vector2 scale = new Vector2((float)FontScale.x, (float)FontScale.y);
			Rectangle source = new Rectangle();

			for (int i = 0; i < text.Length; ++i)
			{
				if (!Passworded)
				{
					charCode = text[i];
					spaceWidth = GetWidth(charCode);
					if (charCode == '\n')
					{
						x = GetHorizontalAlignment(text.Substring(i + 1), minX, textAreaWidth);
						y += spaceHeight + Lead;
						if (y + spaceHeight > maxY)
						{
							break;
						}
						continue;
					}
					// After a space, a next word that would pass the right edge starts a new line.
					if (charCode == ' ' && i + 1 < text.Length && text[i + 1] != '\n')
					{
						double wordLength = 0.0;
						for (int j = i + 1; j < text.Length; ++j)
						{
							if (text[j] == ' ' || text[j] == '\n')
							{
								break;
							}
							wordLength += GetWidth(text[j]) + Kern;
						}
						if (x + wordLength > maxX)
						{
							x = maxX;
						}
					}
				}

				SpriteFrame frame = GetFrame(charCode);
				if (frame != null)
				{
					// Blank frames (X of -1) take up space but are not drawn.
					if (frame.X != -1)
					{
						source.X = frame.X;
						source.Y = frame.Y;
						source.Width = frame.Width;
						source.Height = frame.Height;
						spriteBatch.Draw(Texture, new Vector2(Position.X + (float)x, Position.Y + (float)y), source, Colour, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
					}

					x += spaceWidth + Kern;
					if (x > maxX)
					{
						x = GetHorizontalAlignment(text.Substring(i + 1), minX, textAreaWidth);
						y += spaceHeight + Lead;
						if (y + spaceHeight > maxY)
						{
							break;
						}
						if (i + 1 < text.Length && text[i + 1] == ' ')
						{
							++i;
						}
					}
				}
			}
		}
	}
}
