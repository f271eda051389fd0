/*
 * Parses an XML string into an XmlNode tree with a streaming XmlReader. A current pointer moves
 * into each new element, collects its attributes and text, and returns to the parent at the end
 * tag, or straight away for an empty element. Any exception during parsing makes Load return null.
 */
using System;

namespace ca.talvetec.xml
{
	public static class Xml
	{
		public static XmlNode Load(string xmlBuffer)
		{
			XmlNode node = new XmlNode();
			XmlNode current = node;
			
			try
			{
				System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xmlBuffer));
				
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case System.Xml.XmlNodeType.Element:
							
							// The first element names the pre-made root instead of adding a child,
							// so the returned node is the document element.
							if (current == node && node.Name.Length == 0)
							{
								current.Name = reader.Name;
							}
							else if (current != null)
							{
								XmlNode xmlNode = new XmlNode();
								xmlNode.Name = reader.Name;
								
								current.AddChild(xmlNode); 
								current = current.GetChild(current.NumChildren-1);
							}
							
							bool isEmpty = reader.IsEmptyElement;
							
							while (reader.MoveToNextAttribute())
							{
								current.AddAttribute(new XmlItem(reader.Name, reader.Value));
							}
							
							// If empty, move to parent node
							if (isEmpty)
							{
								current = current.Parent;
							}
							
							break;
							
						case System.Xml.XmlNodeType.Text:
							
							if (current != null)
							{
								current.Value = reader.Value;
							}
							
							break;

						case System.Xml.XmlNodeType.CDATA:
							
							if (current != null)
							{
								current.Value = reader.Value;
							}
							
							break;
							
						case System.Xml.XmlNodeType.EndElement:

							current = current.Parent;
							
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
