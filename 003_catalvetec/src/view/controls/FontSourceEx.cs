/*
 * Holds a Silverlight FontSource built from a font file, so a font can be declared once (for
 * example as a XAML resource) and handed to TextBlockEx.FontSourceEx. Source accepts, like
 * sound/Sound.Source, a path (opened with StreamLoader.Open), a Stream or another FontSourceEx
 * (whose FontSource is shared). The stream is kept open, since the FontSource reads from it.
 */
using System.IO;
using System.Windows.Documents;
using ca.talvetec.io;

namespace ca.talvetec.view.controls
{
    public class FontSourceEx
    {
        private object mSource;

        /// <summary>
        /// The font built from Source; null until a font has been opened.
        /// </summary>
        public FontSource FontSource { get; protected set; }

        /// <summary>
        /// Gets or sets the font file: a path, a Stream or another FontSourceEx. A path that
        /// cannot be opened leaves FontSource null.
        /// </summary>
        public object Source
        {
            get { return mSource; }
            set
            {
                mSource = value;
                FontSource = null;

                if (value is string)
                {
                    Stream stream = StreamLoader.Open((string)value);
                    if (stream != null)
                    {
                        FontSource = new FontSource(stream);
                    }
                }
                else if (value is Stream)
                {
                    FontSource = new FontSource((Stream)value);
                }
                else if (value is FontSourceEx)
                {
                    FontSource = ((FontSourceEx)value).FontSource;
                }
            }
        }

        public FontSourceEx()
        {
        }
    }
}
