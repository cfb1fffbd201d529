/*
 * Creates test data on the content service through ContentServiceMethods, all under one anonymous
 * security context that every test class shares. Libraries are named by fresh GUIDs, so repeated
 * runs and separate tests don't share a library. Families get FamilyParameters and NewFamilyXML
 * packets ahead of any extra packets. Tree renders a domain's category tree so that whole
 * hierarchies can be compared as one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CCServerProxies.Content;
using CCServerProxies.Security;
using Connectivity.Library.Common.ContentCenter.Objects;
using Xunit;

// The progress form is a window, and the centrum and its configurations are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Puts libraries, categories and families on the content server stand-in.
/// </summary>
internal static class ServerData
{
	/// <summary>
	/// Created once per process and used for every call here and by the tests.
	/// </summary>
	internal static readonly SecurityContext Sc = new SignInUtil().GetAnonymousSecurityContext();

	internal static string AddLibrary(bool readOnly = false, bool standard = false)
	{
		string name = Guid.NewGuid().ToString();
		ContentServiceMethods.AddLibrary(Sc, name, "Library " + name, readOnly, standard);
		return name;
	}

	internal static void AddDomain(string library, string domain, bool visible = true)
	{
		ContentServiceMethods.AddDomain(Sc, library, new Domain { Name = domain, IsVisible = visible });
	}

	internal static Category NewCategory(string domain, string name, DateTime? modified = null)
	{
		// Without a date, LastModDate is MinValue and LastModDateSpecified is false, so no date
		// counts as set.
		return new Category { InternalName = Guid.NewGuid(), DomainName = domain, DisplayName1 = name, LastModDate = modified ?? DateTime.MinValue, LastModDateSpecified = modified != null };
	}

	internal static Category AddCategory(string library, Category parent, Category category)
	{
		// Guid.Empty as the parent makes a top-level category; the same object is returned so
		// callers can pass it as a later parent.
		ContentServiceMethods.AddCategory(Sc, library, parent == null ? Guid.Empty : parent.InternalName, category);
		return category;
	}

	/// <summary>
	/// The domain's tree by display names, such as "Root(A(A1),B)".
	/// </summary>
	internal static string Tree(string library, string domain)
	{
		return Render(ContentServiceMethods.GetCategoryTree(Sc, library, domain));
	}

	private static string Render(Category category)
	{
		// Recurses depth-first, and a category with no subcategories prints its name alone, so in
		// "Root(A(A1),B)" A has one child and B has none.
		return category.DisplayName1 + (category.Subcategories.Length == 0 ? "" : "(" + string.Join(",", category.Subcategories.Select(Render)) + ")");
	}

	internal static Guid AddFamily(string library, Category category, string displayName, params ObjectDataPacket[] packets)
	{
		Guid familyId = Guid.NewGuid();
		List<ObjectDataPacket> allPackets = new List<ObjectDataPacket>
		{
			new ObjectDataPacket { Aspect = "FamilyParameters", Namespace = Module1.LibrarySchemaNamespace, Index = category.DomainName, Xml = $"<FamilyParameters CategoryName=\"{category.InternalName}\"/>" },
			new ObjectDataPacket { Aspect = "NewFamilyXML", Namespace = Module1.LibrarySchemaNamespace, Xml = $"<Family DisplayName=\"{displayName}\"/>" },
		};
		// Extra packets follow the two above, so the first of them sits at index 2.
		allPackets.AddRange(packets);
		ContentServiceMethods.SetObjectData(Sc, library, new ObjectData { Id = familyId, TypeName = "Family", TypeNamespace = Module1.LibrarySchemaNamespace, Packets = allPackets.ToArray() });
		return familyId;
	}

	internal static ObjectDataPacket BytesPacket(string aspect, string index, byte[] data)
	{
		// Marked as binary with the bytes in Data, unlike the XML packets in AddFamily.
		return new ObjectDataPacket { Aspect = aspect, Namespace = Module1.LibrarySchemaNamespace, Index = index, Type = "BIN", Data = data };
	}
}
