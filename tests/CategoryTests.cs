/*
 * Checks two routes into the same Category model: parsing category XML through
 * Module1.CategoryFromXmlString, and converting a schema CategoryType through
 * Module1.BuildCategory. The tests compare both routes on display names, on attributes built from
 * extra values, on nested parameters and subcategories, and on flag fields. The XML route also
 * reads an icon file from disk and covers missing and malformed input. Attributes are compared as
 * one "name=value" string joined by ";", which pins both their order and their spelling.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using CCServerProxies.Content;
using Connectivity.Content.SchemaObjects.Categories;
using Xunit;

public unsafe class CategoryTests
{
	/// <summary>
	/// Pins the string so its characters can be passed as a raw pointer; the pointer is only valid
	/// inside the fixed block, so the call must finish there.
	/// </summary>
	private static Category FromXml(string xml)
	{
		fixed (char* pXml = xml)
		{
			return Module1.CategoryFromXmlString(pXml);
		}
	}

	/// <summary>
	/// A 1x1, 32-bit icon file.
	/// </summary>
	private static string WriteIcon()
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(ms);
		writer.Write(new short[] { 0, 1, 1 }.SelectMany(BitConverter.GetBytes).ToArray());
		writer.Write(new byte[] { 1, 1, 0, 0 });
		writer.Write((short)1);
		writer.Write((short)32);
		writer.Write(48);
		writer.Write(22);
		writer.Write(new[] { 40, 1, 2 }.SelectMany(BitConverter.GetBytes).ToArray());
		writer.Write((short)1);
		writer.Write((short)32);
		writer.Write(new byte[24]);
		writer.Write(new byte[] { 0, 0, 255, 255, 0, 0, 0, 0 });
		// A new GUID file name in the temp folder keeps files from different runs apart; the path
		// is returned so the test's XML can name it.
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ico");
		File.WriteAllBytes(path, ms.ToArray());
		return path;
	}

	[Fact]
	public void CategoryXmlWithAnIconAndNestedParametersBecomesACategory()
	{
		string iconPath = WriteIcon();
		Guid outerId = Guid.NewGuid(), innerId = Guid.NewGuid();

		// Mnemonic and the parameter's UnitType are expected to turn into attributes rather than
		// properties, and the inner parameter lands in CategoryParameter1 instead of
		// CategoryParameter.
		Category category = FromXml($@"<Root><Category Domain=""Mech"" DisplayName=""Bolts"" Mnemonic=""BLT"">
			<Icon><File FullFileName=""{iconPath}""/></Icon>
			<CategoryParameter InternalName=""{outerId}"" DisplayName=""Length"" ValueType=""Double"" UnitType=""mm"">
				<CategoryParameter InternalName=""{innerId}"" DisplayName=""Inner""/>
			</CategoryParameter></Category></Root>");

		Assert.Equal("Mech", category.DomainName);
		Assert.Equal("Bolts", category.DisplayName[0].Value1);
		// The XML gives no lang, so the display name takes the current UI culture name.
		Assert.Equal(CultureInfo.CurrentUICulture.Name, category.DisplayName[0].lang);
		Assert.Equal("refname=BLT", string.Join(";", category.Attributes.Select(attr => attr.Name + "=" + attr.Value)));
		// The icon file's bytes are stored Base64-encoded, and only the first four are checked
		// after decoding.
		Assert.Equal(new byte[] { 0, 0, 1, 0 }, Convert.FromBase64String(category.Icon).Take(4));
		CategoryParameter outer = Assert.Single(category.CategoryParameter);
		Assert.Equal(outerId, outer.InternalName);
		Assert.Equal("Length", outer.DisplayName[0].Value1);
		// UnitType on the model holds the XML ValueType, while the XML UnitType shows up as the
		// "_units" attribute.
		Assert.Equal("Double", outer.UnitType);
		Assert.Equal("_units=mm", string.Join(";", outer.Attributes.Select(attr => attr.Name + "=" + attr.Value)));
		Assert.Equal(innerId, Assert.Single(outer.CategoryParameter1).InternalName);
	}

	[Fact]
	public void SchemaCategoryBecomesACategory()
	{
		Guid subId = Guid.NewGuid(), paramId = Guid.NewGuid(), baseId = Guid.NewGuid(), nestedId = Guid.NewGuid();
		XmlAttribute anyAttr = new XmlDocument().CreateAttribute("Extra");
		anyAttr.Value = "X";
		CategoryType schemaCat = new CategoryType
		{
			InternalName = Guid.NewGuid().ToString(),
			DisplayName = new[] { new LocalizedStringType { lang = "de-DE", Value = "Muttern" } },
			SpecialAuthoring = true,
			SpecialAuthoringSpecified = true,
			Attributes = new[] { new AttributeType { Name = "Color", Value = "Red" } },
			AnyAttr = new[] { anyAttr },
			CategoryParameter = new[]
			{
				new CategoryParameterType
				{
					InternalName = paramId.ToString(),
					DisplayName = new[] { new LocalizedStringType { lang = "de-DE", Value = "Durchmesser" } },
					ValueType = "Double",
					UnitType = "mm",
					UsesDefinition = baseId.ToString(),
					Mnemonic = "D",
					AppliesToMember = "true",
					CategoryParameter = new[] { new CategoryParameterType { InternalName = nestedId.ToString() } },
				},
			},
			Category = new[] { new CategoryType { InternalName = subId.ToString() } },
		};

		Category category = Module1.BuildCategory(schemaCat);

		Assert.Equal("de-DE:Muttern", category.DisplayName[0].lang + ":" + category.DisplayName[0].Value1);
		// The order is fixed: the special-authoring marker first, then the schema's Attributes,
		// then its AnyAttr entries, with the marker name spelled exactly as produced.
		Assert.Equal("_SpectialAuthoring=true;Color=Red;Extra=X", string.Join(";", category.Attributes.Select(attr => attr.Name + "=" + attr.Value)));
		CategoryParameter parameter = Assert.Single(category.CategoryParameter);
		Assert.Equal(paramId, parameter.InternalName);
		Assert.Equal("de-DE:Durchmesser", parameter.DisplayName[0].lang + ":" + parameter.DisplayName[0].Value1);
		Assert.Equal("Double", parameter.UnitType);
		// UsesDefinition is parsed into BaseParamName as a Guid.
		Assert.Equal(baseId, parameter.BaseParamName);
		// The schema route spells RefName and _Units where the XML route used refname and _units,
		// and it puts AppliesToMember between them.
		Assert.Equal("RefName=D;AppliesToMember=true;_Units=mm", string.Join(";", parameter.Attributes.Select(attr => attr.Name + "=" + attr.Value)));
		Assert.Equal(nestedId, Assert.Single(parameter.CategoryParameter1).InternalName);
		Assert.Equal(subId, Assert.Single(category.Subcategories).InternalName);
	}

	[Fact]
	public void XmlWithoutACategoryGivesNullAndMalformedXmlThrows()
	{
		// A document with no Category element gives null rather than throwing, while broken XML
		// surfaces an XmlException.
		Assert.Null(FromXml("<Root><Other/></Root>"));
		Assert.Throws<XmlException>(() => FromXml("<Category"));
	}

	[Fact]
	public void FlagsMapFromXmlAndSchemaParameters()
	{
		// Here Category is the root element itself. TRUE and False are read as booleans but yes
		// and no are not, so Optional stays false and the second NoIndex stays false.
		Category category = FromXml($@"<Category>
			<CategoryParameter InternalName=""{Guid.NewGuid()}"" ValueLocalized=""TRUE"" Optional=""yes"" DefinitionOnly=""true"" IndexSearch=""False""/>
			<CategoryParameter InternalName=""{Guid.NewGuid()}"" IndexSearch=""no""/></Category>");
		CategoryParameter flagged = category.CategoryParameter[0], indexed = category.CategoryParameter[1];
		CategoryParameter[] schemaParams = Module1.BuildCategory(new CategoryType
		{
			InternalName = Guid.NewGuid().ToString(),
			CategoryParameter = new[] { new CategoryParameterType { InternalName = Guid.NewGuid().ToString(), Optional = true, IndexSearch = false }, new CategoryParameterType { InternalName = Guid.NewGuid().ToString() } },
		}).CategoryParameter;
		CategoryParameter fromSchema = schemaParams[0], schemaDefaults = schemaParams[1];

		// NoIndex is the inverse of IndexSearch: only an explicit false turns it on.
		Assert.Equal(new[] { true, false, true, true }, new[] { flagged.isLocalizable, flagged.isOptional, flagged.isDefOnly, flagged.NoIndex });
		Assert.False(indexed.NoIndex);
		Assert.Equal(new[] { false, true, false, true }, new[] { fromSchema.isLocalizable, fromSchema.isOptional, fromSchema.isDefOnly, fromSchema.NoIndex });
		// A schema parameter with no IndexSearch keeps NoIndex false.
		Assert.False(schemaDefaults.NoIndex);
	}

	[Fact]
	public void SpecialAuthoringCountsOnlyWhenSpecifiedAndNoAttributesLeavesThemUnset()
	{
		// SpecialAuthoring is set but SpecialAuthoringSpecified is not, so no marker attribute is
		// made; with no Attributes or AnyAttr either, the list stays null rather than empty.
		Category category = Module1.BuildCategory(new CategoryType { InternalName = Guid.NewGuid().ToString(), SpecialAuthoring = true });

		Assert.Null(category.Attributes);
	}
}
