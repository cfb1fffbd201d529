/*
 * Sets up a small in-memory content store and runs the library's copy jobs and Module1 calls
 * against it, printing each result. Main builds two source libraries and an empty destination,
 * then copies categories and families into the destination. It then sets up and refreshes a
 * centrum, walks the native library list, and finally tries the XML, package and download helpers.
 * The server keeps its libraries for the whole process and every call passes the one Sc context,
 * so each step sees what earlier steps stored.
 */
using System;
using System.IO;
using System.Xml;
using C4;
using CCServerProxies.Content;
using CCServerProxies.Security;
using Connectivity.Library.Common.ContentCenter.Objects;
using Connectivity.Library.Common.ContentCenter.Objects.ContentPackage;

/// <summary>
/// Does the host's part: puts two small libraries on the content server stand-in, then runs each
/// job of the library on them and prints what it returned.
/// </summary>
internal static unsafe class Program
{
	private static readonly SecurityContext Sc = new SignInUtil().GetAnonymousSecurityContext();

	private static void Main()
	{
		// A fresh folder under the temp path on each run keeps this run's template file and
		// downloads apart from those of other runs.
		string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		// The same root object is added to both source libraries, so the root has the same
		// InternalName in each; the bolts and nuts subcategories differ.
		Category root = new Category { InternalName = Guid.NewGuid(), DomainName = "Fasteners", DisplayName1 = "Fasteners" };
		Category bolts = new Category { InternalName = Guid.NewGuid(), DomainName = "Fasteners", DisplayName1 = "Bolts" };
		Category nuts = new Category { InternalName = Guid.NewGuid(), DomainName = "Fasteners", DisplayName1 = "Nuts" };
		LibraryInfo first = AddLibrary("Bolts library", root, bolts);
		LibraryInfo second = AddLibrary("Nuts library", root, nuts);
		// The name is fixed and the server adds libraries with Dictionary.Add, so a second "dest"
		// in one process throws. The library starts with no domain and no category.
		LibraryInfo dest = ContentServiceMethods.AddLibrary(Sc, "dest", "My library", false, false);
		Guid bolt = AddFamily(first.Name, bolts, "Hex bolt");
		Guid nut = AddFamily(second.Name, nuts, "Hex nut");

		// The two arrays line up by position: the bolts category lives in the first library and
		// the nuts category in the second.
		new CopyCatToLibProc(Sc, true).CopyCategories(new[] { bolts.InternalName.ToString(), nuts.InternalName.ToString() }, new[] { first.Name, second.Name }, dest.Name, true, false);
		// GetCategoryTree looks up the destination's Fasteners root by key, so this throws unless
		// the copy created that root there.
		Console.WriteLine("Copied categories: " + string.Join(", ", Array.ConvertAll(ContentServiceMethods.GetCategoryTree(Sc, dest.Name, "Fasteners").Subcategories, cat => cat.DisplayName1)));

		bool cancelled = false;
		string[] copied = null;
		// The job writes both ref locals; copied has to come back non-null, because string.Join
		// throws on a null array.
		new CopyFamToLibProc(Sc, true).CopyFamilies(new[] { bolt.ToString(), nut.ToString() }, new[] { first.Name, second.Name }, dest.Name, false, ref cancelled, ref copied);
		Console.WriteLine("Copied families: " + string.Join(", ", copied) + (cancelled ? " (cancelled)" : ""));

		ManagedCentrum centrum = new ManagedCentrum();
		// Names only the destination, by the LongId the server counted out (1 and 2 went to the
		// sources, so 3 here), marked read-only.
		centrum.GetLibraryConfig().ReadFromXml($"<Libraries><Library LongId=\"{dest.LongId}\" ReadOnly=\"true\"/></Libraries>");
		Console.WriteLine("Centrum refreshed: " + centrum.Refresh());
		Centrum* native = Module1.GetCentrum();
		for (int i = 0; i < native->LibraryCount; i++)
		{
			ManagedLibrary library = new ManagedLibrary(native->Libraries[i]);
			Console.WriteLine($"  library {library.GetLongId()}: configured {library.GetIsConfigured()}, read-only {library.GetIsReadOnly()}, available {library.GetIsAvailable()}");
		}

		// fixed pins the built string so the char* stays valid during the call; the pointer is
		// good only inside this block.
		fixed (char* categoryXml = "<Category Domain=\"Fasteners\" DisplayName=\"Washers\"><CategoryParameter InternalName=\"" + Guid.NewGuid() + "\" DisplayName=\"Size\"/></Category>")
		{
			Category category = Module1.CategoryFromXmlString(categoryXml);
			Console.WriteLine($"Category from XML: {category.DisplayName[0].Value1} in {category.DomainName}, {category.CategoryParameter.Length} parameter");
		}

		string templatePath = Path.Combine(folder, "washer.ipt");
		File.WriteAllBytes(templatePath, new byte[] { 1, 2, 3 });
		XmlDocument familyXml = new XmlDocument();
		familyXml.LoadXml($"<Family HealthStatus=\"1\"><FamilyTemplates><FamilyTemplate FileName=\"{templatePath}\" Name=\"Washer\"/></FamilyTemplates></Family>");
		Package package = Module1.CreateFamilyPackage();
		// && short-circuits: UpdateHealthStatus runs only if ExtractFamilyTemplates returned true,
		// and both fill the same package.
		bool built = Module1.ExtractFamilyTemplates(false, familyXml.DocumentElement, package) && Module1.UpdateHealthStatus(false, familyXml.DocumentElement, package);
		Console.WriteLine($"Family package built: {built}, {package.Objects[0].ObjectTypes[0].PacketsRef.Count} packets");

		fixed (char* library = dest.Name, family = bolt.ToString(), iconPath = Path.Combine(folder, "bolt.bmp"), templates = Path.Combine(folder, "templates"))
		{
			Console.WriteLine("Icon downloaded: " + Module1.TryDownloadFamilyIcon(library, family, iconPath));
			Console.WriteLine("Templates downloaded: " + Module1.DownloadFamilyTemplates(library, family, templates) + ", " + string.Join(", ", Directory.GetFiles(new string(templates))));
		}
	}

	private static LibraryInfo AddLibrary(string displayName, Category root, Category category)
	{
		LibraryInfo library = ContentServiceMethods.AddLibrary(Sc, Guid.NewGuid().ToString(), displayName, false, false);
		ContentServiceMethods.AddDomain(Sc, library.Name, new Domain { Name = "Fasteners", IsVisible = true });
		// The root goes first, with an empty parent id; the child has to follow, because the
		// server finds the parent's child list by id and throws if it is missing.
		ContentServiceMethods.AddCategory(Sc, library.Name, Guid.Empty, root);
		ContentServiceMethods.AddCategory(Sc, library.Name, root.InternalName, category);
		return library;
	}

	private static Guid AddFamily(string library, Category category, string displayName)
	{
		Guid familyId = Guid.NewGuid();
		// GetTableOfContents parses CategoryName with new Guid to place the family, so it must be
		// the InternalName of a category in this library.
		ObjectDataPacket[] packets =
		{
			new ObjectDataPacket { Aspect = "FamilyParameters", Namespace = Module1.LibrarySchemaNamespace, Index = category.DomainName, Xml = $"<FamilyParameters CategoryName=\"{category.InternalName}\"/>" },
			new ObjectDataPacket { Aspect = "NewFamilyXML", Namespace = Module1.LibrarySchemaNamespace, Xml = $"<Family DisplayName=\"{displayName}\"/>" },
			new ObjectDataPacket { Aspect = "Icon", Namespace = Module1.LibrarySchemaNamespace, Type = "BMP", Data = new byte[] { 66, 77 } },
			new ObjectDataPacket { Aspect = "Template", Namespace = Module1.LibrarySchemaNamespace, Index = "Standard.ipt", Type = "IPT", Data = new byte[] { 1 } },
		};
		ContentServiceMethods.SetObjectData(Sc, library, new ObjectData { Id = familyId, TypeName = Module1.FamilyTypeName, TypeNamespace = Module1.LibrarySchemaNamespace, Packets = packets });
		return familyId;
	}
}
