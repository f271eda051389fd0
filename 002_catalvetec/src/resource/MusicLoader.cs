using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.data;

namespace ca.talvetec.resource
{	
	/// <summary>
	/// A helper class to load a music.
	/// </summary>
	public static class MusicLoader
	{
		/// <summary>Load a music from a provided XNB Music resource.</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized XnaMedia.</returns>
		public static XnaMedia Load(XmlNode node, DataObject resource)
		{
			string file = node.GetAttributeValue("file");
            if (file != null && file.Length > 0)
            {
				XnaMedia media = new XnaMedia();
				media.Source = file;

                XmlItem loop = node.GetAttribute("loop");
                if (loop != null) 
                {
                    media.Loop = loop.ValueBool;
                }

                return media;
            }
			
			return null;
		}
		
	}
}
