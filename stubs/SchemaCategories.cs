// Stand-in for the category schema objects: plain classes of the kind a schema generates.
using System.Xml;

namespace Connectivity.Content.SchemaObjects.Categories
{
	public class LocalizedStringType
	{
		public string lang { get; set; }
		public string Value { get; set; }
	}

	public class AttributeType
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}

	public class CategoryType
	{
		public string InternalName { get; set; }
		public LocalizedStringType[] DisplayName { get; set; }
		public bool IsDomain { get; set; }
		public bool SpecialAuthoring { get; set; }
		public bool SpecialAuthoringSpecified { get; set; }
		public AttributeType[] Attributes { get; set; }
		public XmlAttribute[] AnyAttr { get; set; }
		public CategoryParameterType[] CategoryParameter { get; set; }
		public CategoryType[] Category { get; set; }
	}

	public class CategoryParameterType
	{
		public string InternalName { get; set; }
		public LocalizedStringType[] DisplayName { get; set; }
		public string ValueType { get; set; }
		public string UnitType { get; set; }
		public string UsesDefinition { get; set; }
		public string Mnemonic { get; set; }
		public string AppliesToMember { get; set; }
		public string EncodeValues { get; set; }
		public bool ValueLocalized { get; set; }
		public bool Optional { get; set; }
		public bool DefinitionOnly { get; set; }
		// The schema's default: a parameter is searched unless it says otherwise.
		public bool IndexSearch { get; set; } = true;
		public CategoryParameterType[] CategoryParameter { get; set; }
	}
}
