// One attribute of an XML element.
namespace Valbezo.Utils
{
	public class XMLAttribute
	{
		public string name;
		public string value;

		public XMLAttribute(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
	}
}
