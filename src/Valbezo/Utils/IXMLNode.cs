// A node of a parsed XML tree: its name (value), attributes and child elements.
using System.Collections.Generic;

namespace Valbezo.Utils
{
	public interface IXMLNode
	{
		string value { get; }
		List<XMLAttribute> Attributes { get; }
		List<IXMLNode> Children { get; }
	}
}
