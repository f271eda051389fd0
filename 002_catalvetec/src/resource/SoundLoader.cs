using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.data;

namespace ca.talvetec.resource
{	
	/// <summary>
	/// A helper class to load a sound.
	/// </summary>
	public static class SoundLoader
	{
		/// <summary>Load a sound from a provided XNB Sound resource.</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized SoundEffect.</returns>
		public static XnaSoundEffect Load(XmlNode node, DataObject resource)
		{
			string file = node.GetAttributeValue("file");
            if (file != null && file.Length > 0)
            {
				XnaSoundEffect sound = new XnaSoundEffect();
				sound.Source = file;

                return sound;
            }
			
			return null;
		}
		
	}
}
