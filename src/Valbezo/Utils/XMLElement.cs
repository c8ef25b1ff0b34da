// An XML element: its tag name (value), attributes and child elements.
using System.Collections.Generic;

namespace Valbezo.Utils
{
	public class XMLElement : IXMLNode
	{
		/// <summary>
		/// The tag name, exposed through the interface's value property; XMLParser passes the
		/// reader's element name.
		/// </summary>
		private readonly string _name;
		private readonly List<XMLAttribute> _attributes = new List<XMLAttribute>();
		/// <summary>
		/// Both lists start empty and are returned as they are, so XMLParser fills them in place
		/// with Attributes.Add and Children.Add.
		/// </summary>
		private readonly List<IXMLNode> _children = new List<IXMLNode>();

		public XMLElement(string name)
		{
			_name = name;
		}

		public string value
		{
			get { return _name; }
		}

		public List<XMLAttribute> Attributes
		{
			get { return _attributes; }
		}

		public List<IXMLNode> Children
		{
			get { return _children; }
		}
	}
}
