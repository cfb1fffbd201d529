/*
 * Checks the Module1 functions that turn family XML into a Package of packets, load and copy
 * packages from the server, download icons and templates to disk, parse ISO dates and report the
 * sign-in. Each test builds family XML with a thumbnail and a template file written into a
 * per-instance temp folder. The package is then read back through FamilyType and Packet, which
 * find a packet by aspect, library namespace and index. The extract and update functions take an
 * update flag first: with false they add what the XML holds, while with true the family's
 * EditStatus bits pick what is added.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Connectivity.Library.Common.ContentCenter.Objects;
using Connectivity.Library.Common.ContentCenter.Objects.ContentPackage;
using Xunit;

public unsafe class PackageTests
{
	/// <summary>
	/// Each test instance gets a fresh folder, so file names such as thumb.bmp and templates can
	/// repeat between tests.
	/// </summary>
	private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

	private string WriteFile(string name, params byte[] data)
	{
		string path = Path.Combine(m_folder, name);
		File.WriteAllBytes(path, data);
		return path;
	}

	private XmlElement Family(string attributes)
	{
		XmlDocument document = new XmlDocument();
		// Mech holds a nested pair A/A1 and Elec a single E, which shows which category a domain's
		// parameters name; the attributes string is spliced into the root element.
		document.LoadXml($@"<Family {attributes}>
			<Categories><Category Domain=""Mech"" InternalName=""A""><Category Domain=""Mech"" InternalName=""A1""/></Category><Category Domain=""Elec"" InternalName=""E""/></Categories>
			<Thumbnail><File FullFileName=""{WriteFile("thumb.bmp", 1, 2, 3)}""/></Thumbnail>
			<FamilyTemplates><FamilyTemplate FileName=""{WriteFile("part.ipt", 4, 5)}"" Name=""Base""/></FamilyTemplates></Family>");
		return document.DocumentElement;
	}

	private static PackageObjectType FamilyType(Package package)
	{
		// The family is expected as the first object type of the first object.
		return package.Objects[0].ObjectTypes[0];
	}

	private static PackagePacket Packet(Package package, string aspect, string index = null)
	{
		return FamilyType(package).GetPacket(aspect, Module1.LibrarySchemaNamespace, index);
	}

	[Fact]
	public void BuildsAFamilyPackageFromFamilyXml()
	{
		XmlElement family = Family(@"HealthStatus=""2""");
		Package package = Module1.CreateFamilyPackage();

		// Each step reports success, and the packet checks follow only after all four have run.
		Assert.True(Module1.AppendCategoryParameters(package, (XmlElement)family.SelectSingleNode("Categories")));
		Assert.True(Module1.ExtractThumbnailIcon(false, family, package));
		Assert.True(Module1.ExtractFamilyTemplates(false, family, package));
		Assert.True(Module1.UpdateHealthStatus(false, family, package));

		// There is one FamilyParameters packet per domain, indexed by domain name and naming the
		// innermost category: A1, not its parent A.
		Assert.Equal("A1", Packet(package, "FamilyParameters", "Mech").Data.Xml.DocumentElement.GetAttribute("CategoryName"));
		Assert.Equal("E", Packet(package, "FamilyParameters", "Elec").Data.Xml.DocumentElement.GetAttribute("CategoryName"));
		Assert.Equal(new byte[] { 1, 2, 3 }, Packet(package, "Icon").Data.Bytes);
		// The packet type comes from the file extension in upper case.
		Assert.Equal("BMP", Packet(package, "Icon").PacketType);
		// Template packets are indexed by the template's Name plus the file's extension, so
		// part.ipt named Base becomes Base.ipt.
		Assert.Equal(new byte[] { 4, 5 }, Packet(package, "Template", "Base.ipt").Data.Bytes);
		Assert.Equal("IPT", Packet(package, "Template", "Base.ipt").PacketType);
		Assert.Equal("2", Packet(package, "HealthStatus").Data.Xml.DocumentElement.GetAttribute("Value"));
		// Extracting the thumbnail removes its element from the family XML.
		Assert.Null(family.SelectSingleNode("Thumbnail"));
	}

	[Fact]
	public void UpdateModeFollowsTheEditStatusBits()
	{
		Package untouched = Module1.CreateFamilyPackage(), iconOnly = Module1.CreateFamilyPackage();
		XmlElement unchanged = Family(@"EditStatus=""0"""), iconChanged = Family(@"EditStatus=""1""");

		Assert.True(Module1.ExtractThumbnailIcon(true, unchanged, untouched));
		Assert.True(Module1.ExtractFamilyTemplates(true, unchanged, untouched));
		Assert.True(Module1.ExtractThumbnailIcon(true, iconChanged, iconOnly));
		Assert.True(Module1.ExtractFamilyTemplates(true, iconChanged, iconOnly));

		// EditStatus 0 adds no packets in update mode and leaves the Thumbnail element in place.
		Assert.Empty(FamilyType(untouched).PacketsRef);
		Assert.NotNull(unchanged.SelectSingleNode("Thumbnail"));
		// EditStatus 1 adds the icon but not the template, so templates depend on a different bit.
		Assert.Equal(new[] { "Icon" }, FamilyType(iconOnly).PacketsRef.Select(packet => packet.PacketAspect));
	}

	[Fact]
	public void HealthStatusPacketIsAddedRewrittenAndDropped()
	{
		Package package = Module1.CreateFamilyPackage();

		Module1.UpdateHealthStatus(false, Family(@"HealthStatus=""2"""), package);
		// In update mode, EditStatus 1 with no HealthStatus attribute rewrites the packet with
		// Edit 1 and Value 0.
		Module1.UpdateHealthStatus(true, Family(@"EditStatus=""1"""), package);
		// The element is taken now because the next call removes the packet.
		XmlElement rewritten = Packet(package, "HealthStatus").Data.Xml.DocumentElement;
		// With neither attribute present, update mode drops the HealthStatus packet.
		Module1.UpdateHealthStatus(true, Family(""), package);

		Assert.Equal("1:0", rewritten.GetAttribute("Edit") + ":" + rewritten.GetAttribute("Value"));
		Assert.Null(Packet(package, "HealthStatus"));
	}

	[Fact]
	public void AddFileToPackageNeedsAnExtension()
	{
		// The file exists but has no extension, so no packet type can be derived and the call
		// returns false.
		Assert.False(Module1.AddFileToPackage(WriteFile("noextension", 1), "Icon", null, Module1.CreateFamilyPackage()));
	}

	[Fact]
	public void LoadedPackageCopiesOnlyNewFamilyXmlAndFamilyStrings()
	{
		string library = ServerData.AddLibrary();
		ServerData.AddDomain(library, "Mech");
		CCServerProxies.Content.Category category = ServerData.AddCategory(library, null, ServerData.NewCategory("Mech", "Root"));
		Guid familyId = ServerData.AddFamily(library, category, "Bolt", ServerData.BytesPacket("FamilyStrings", null, new byte[] { 7 }), ServerData.BytesPacket("Icon", null, new byte[] { 8 }));
		Package loaded;
		fixed (char* pFamilyId = familyId.ToString())
		{
			loaded = Module1.LoadFamilyPackage(new SignInUtil(), library, pFamilyId);
		}

		Package copy = Module1.CopyFamilyPackage(loaded);

		// The loaded family has FamilyParameters, NewFamilyXML and the two extra packets, four in
		// all.
		Assert.Equal(4, FamilyType(loaded).PacketsRef.Count);
		// The copy keeps only these two aspects, in this order, and drops the icon and the
		// parameters.
		Assert.Equal(new[] { "NewFamilyXML", "FamilyStrings" }, FamilyType(copy).PacketsRef.Select(packet => packet.PacketAspect));
		Assert.Equal("Bolt", Packet(copy, "NewFamilyXML").Data.Xml.DocumentElement.GetAttribute("DisplayName"));
	}

	private bool Download(string library, Guid familyId, string path, bool icon)
	{
		// All three strings stay pinned for the call, and icon chooses which download runs.
		fixed (char* pLibrary = library, pFamilyId = familyId.ToString(), pPath = path)
		{
			return icon ? Module1.TryDownloadFamilyIcon(pLibrary, pFamilyId, pPath) : Module1.DownloadFamilyTemplates(pLibrary, pFamilyId, pPath);
		}
	}

	private Guid AddFamily(string library, params CCServerProxies.Content.ObjectDataPacket[] packets)
	{
		ServerData.AddDomain(library, "Mech");
		return ServerData.AddFamily(library, ServerData.AddCategory(library, null, ServerData.NewCategory("Mech", "Root")), "Bolt", packets);
	}

	[Fact]
	public void DownloadsAFamilysIconAndTemplates()
	{
		string library = ServerData.AddLibrary();
		Guid familyId = AddFamily(library, ServerData.BytesPacket("Icon", null, new byte[] { 1, 2 }), ServerData.BytesPacket("Template", "Base.ipt", new byte[] { 3 }), ServerData.BytesPacket("Template", "Other.ipt", new byte[] { 4 }));
		string iconPath = Path.Combine(m_folder, "icon.bmp"), templates = Path.Combine(m_folder, "templates");

		Assert.True(Download(library, familyId, iconPath, icon: true));
		Assert.True(Download(library, familyId, templates, icon: false));

		Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(iconPath));
		// Each template is written into the folder under its packet index as the file name.
		Assert.Equal(new byte[] { 3 }, File.ReadAllBytes(Path.Combine(templates, "Base.ipt")));
		Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(Path.Combine(templates, "Other.ipt")));
	}

	[Fact]
	public void DownloadsRefuseEmptyLibrariesMissingIconsAndEscapingTemplates()
	{
		string library = ServerData.AddLibrary();
		Guid familyId = AddFamily(library, ServerData.BytesPacket("Template", "../escape.ipt", new byte[] { 5 }));
		string templates = Path.Combine(m_folder, "templates");

		// An empty library name makes both downloads fail.
		Assert.False(Download("", familyId, Path.Combine(m_folder, "icon.bmp"), icon: true));
		Assert.False(Download("", familyId, templates, icon: false));
		// The family has no Icon packet, so the icon download reports false.
		Assert.False(Download(library, familyId, Path.Combine(m_folder, "icon.bmp"), icon: true));
		// The template download still reports true, but the index ../escape.ipt must not place a
		// file in the parent folder.
		Assert.True(Download(library, familyId, templates, icon: false));
		Assert.False(File.Exists(Path.Combine(m_folder, "escape.ipt")));
	}

	[Fact]
	public void ParsesAnIsoDateToAnOleDate()
	{
		double oaDate;
		fixed (char* pDate = "2024-03-01T12:30:00")
		{
			char* bstr = pDate;
			// The function takes a pointer to the string pointer and writes its result through the
			// double pointer.
			Assert.True(Module1.ParseIsoDateToOADate(&bstr, &oaDate));
		}
		// The expected value is the OLE date of the same local wall-clock time, with no time-zone
		// shift applied.
		Assert.Equal(new DateTime(2024, 3, 1, 12, 30, 0).ToOADate(), oaDate);
	}

	[Fact]
	public void ReportsTheAnonymousSignIn()
	{
		// Expects the process to be signed in anonymously.
		Assert.True(Module1.IsSignedInAsAnonymous());
	}
}
