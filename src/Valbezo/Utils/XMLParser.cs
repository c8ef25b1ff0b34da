// Reads an XML text into an XMLElement tree (elements and attributes; text and comments are skipped).
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Valbezo.Utils
{
	public class XMLParser
	{
		private readonly string _text;

		public XMLParser(string text)
		{
			_text = text;
		}

		// The root element, or null when the text is not well-formed XML.
		public XMLElement Parse()
		{
			try
			{
				XMLElement root = null;
				XMLElement current = null;
				Stack<XMLElement> open = new Stack<XMLElement>();
				using (XmlReader reader = XmlReader.Create(new StringReader(_text)))
				{
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							XMLElement element = new XMLElement(reader.Name);
							bool empty = reader.IsEmptyElement;
							while (reader.MoveToNextAttribute())
							{
								element.Attributes.Add(new XMLAttribute(reader.Name, reader.Value));
							}
							if (current == null)
							{
								root = element;
							}
							else
							{
								current.Children.Add(element);
							}
							if (!empty)
							{
								open.Push(current);
								current = element;
							}
						}
						else if (reader.NodeType == XmlNodeType.EndElement)
						{
							current = open.Pop();
						}
					}
				}
				return root;
			}
			catch (XmlException e)
			{
				ValbezoDebug.LogError("[XMLParser] " + e.Message);
				return null;
			}
		}
	}
}
