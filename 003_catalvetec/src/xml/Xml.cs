using System;

namespace ca.talvetec.xml
{
	public static class Xml
	{
		public static XmlNode Load(string xmlBuffer)
		{
			XmlNode node = new XmlNode();
			XmlNode n = node;
			
			try
			{
				System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xmlBuffer));
				
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case System.Xml.XmlNodeType.Element:
							
							if (n == node && node.Name.Length == 0)
							{
								n.Name = reader.Name;
							}
							else if (n != null)
							{
								XmlNode xmlNode = new XmlNode();
								xmlNode.Name = reader.Name;
								
								n.AddChild(xmlNode); 
								n = n.GetChild(n.NumChildren-1);
							}
							
							bool b = reader.IsEmptyElement;
							
							while (reader.MoveToNextAttribute())
							{
								n.AddAttribute(new XmlItem(reader.Name, reader.Value));
							}
							
							// If empty, move to parent node
							if (b)
							{
								n = n.Parent;
							}
							
							break;
							
						case System.Xml.XmlNodeType.Text:
							
							if (n != null)
							{
								n.Value = reader.Value;
							}
							
							break;

						case System.Xml.XmlNodeType.CDATA:
							
							if (n != null)
							{
								n.Value = reader.Value;
							}
							
							break;
							
						case System.Xml.XmlNodeType.EndElement:

							n = n.Parent;
							
							break;
							
						case System.Xml.XmlNodeType.Attribute:
							
							break;
					}
				}
			}
			catch
			{
				return null;
			}
			
			return node;
		}
	}
}
