// Stand-in for the content server and its proxy classes: one server a process, in memory. Every
// call takes the security context first and the library's name second; reads hand out copies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CCServerProxies.Security;

namespace CCServerProxies.Content
{
	public class Value
	{
		public string lang { get; set; }
		public string Value1 { get; set; }
	}

	public class CategoryAttribute
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}

	public class CategoryParameter
	{
		public Guid InternalName { get; set; }
		public Value[] DisplayName { get; set; }
		public string DisplayName1 { get; set; }
		public string UnitType { get; set; }
		public Guid BaseParamName { get; set; }
		public CategoryAttribute[] Attributes { get; set; }
		public bool isLocalizable { get; set; }
		public bool isOptional { get; set; }
		public bool isDefOnly { get; set; }
		public bool NoIndex { get; set; }
		public CategoryParameter[] CategoryParameter1 { get; set; }
	}

	public class Category
	{
		public Guid InternalName { get; set; }
		public Value[] DisplayName { get; set; }
		public string DisplayName1 { get; set; }
		public string DomainName { get; set; }
		public bool IsDomain { get; set; }
		public Guid Revision { get; set; }
		public string Icon { get; set; }
		public DateTime LastModDate { get; set; }
		public bool LastModDateSpecified { get; set; }
		public CategoryAttribute[] Attributes { get; set; }
		public CategoryParameter[] CategoryParameter { get; set; }
		public Category[] Subcategories { get; set; }

		internal Category Copy()
		{
			return (Category)MemberwiseClone();
		}
	}

	public class Domain
	{
		public string Name { get; set; }
		public bool IsVisible { get; set; }
	}

	public class LibraryInfo
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public int LongId { get; set; }
		public bool IsReadOnly { get; set; }
		public bool IsStandard { get; set; }
	}

	public class FamilyAspect
	{
		public string Index { get; set; }
	}

	/// <summary>
	/// A family's object data: its packets, each bytes or XML.
	/// </summary>
	public class ObjectData
	{
		public Guid Id { get; set; }
		public string TypeName { get; set; }
		public string TypeNamespace { get; set; }
		public ObjectDataPacket[] Packets { get; set; }
	}

	public class ObjectDataPacket
	{
		public string Aspect { get; set; }
		public string Namespace { get; set; }
		public string Index { get; set; }
		public string Type { get; set; }
		public byte[] Data { get; set; }
		public string Xml { get; set; }
	}

	public static class ContentServiceMethods
	{
		private class ServerLibrary
		{
			public LibraryInfo Info;
			public readonly List<Domain> Domains = new List<Domain>();
			public readonly Dictionary<string, Guid> DomainRoots = new Dictionary<string, Guid>();
			public readonly Dictionary<Guid, Category> Categories = new Dictionary<Guid, Category>();
			public readonly Dictionary<Guid, List<Guid>> Children = new Dictionary<Guid, List<Guid>>();
			public readonly Dictionary<Guid, ObjectData> Families = new Dictionary<Guid, ObjectData>();
		}

		private static readonly object s_lock = new object();
		private static readonly Dictionary<string, ServerLibrary> s_libraries = new Dictionary<string, ServerLibrary>();
		private static int s_lastLongId;

		/// <summary>
		/// The server gives the new library the next long id.
		/// </summary>
		public static LibraryInfo AddLibrary(SecurityContext sc, string libraryName, string displayName, bool isReadOnly, bool isStandard)
		{
			lock (s_lock)
			{
				LibraryInfo info = new LibraryInfo { Name = libraryName, DisplayName = displayName, LongId = ++s_lastLongId, IsReadOnly = isReadOnly, IsStandard = isStandard };
				s_libraries.Add(libraryName, new ServerLibrary { Info = info });
				return Copy(info);
			}
		}

		public static LibraryInfo[] GetLibraries(SecurityContext sc)
		{
			lock (s_lock)
			{
				return s_libraries.Values.Select(library => Copy(library.Info)).ToArray();
			}
		}

		public static Domain[] GetDomains(SecurityContext sc, string libraryName)
		{
			lock (s_lock)
			{
				return Find(libraryName).Domains.Select(domain => new Domain { Name = domain.Name, IsVisible = domain.IsVisible }).ToArray();
			}
		}

		public static void AddDomain(SecurityContext sc, string libraryName, Domain domain)
		{
			lock (s_lock)
			{
				Find(libraryName).Domains.Add(new Domain { Name = domain.Name, IsVisible = domain.IsVisible });
			}
		}

		/// <summary>
		/// An empty parent id makes the category the root of its domain.
		/// </summary>
		public static void AddCategory(SecurityContext sc, string libraryName, Guid parentId, Category category)
		{
			lock (s_lock)
			{
				ServerLibrary library = Find(libraryName);
				Category stored = category.Copy();
				stored.Subcategories = null;
				library.Categories.Add(stored.InternalName, stored);
				library.Children.Add(stored.InternalName, new List<Guid>());
				if (parentId == Guid.Empty)
				{
					library.DomainRoots[stored.DomainName] = stored.InternalName;
				}
				else
				{
					library.Children[parentId].Add(stored.InternalName);
				}
			}
		}

		public static void UpdateCategory(SecurityContext sc, string libraryName, Category category)
		{
			lock (s_lock)
			{
				ServerLibrary library = Find(libraryName);
				Category stored = category.Copy();
				stored.Subcategories = null;
				library.Categories[stored.InternalName] = stored;
			}
		}

		/// <summary>
		/// The domain's root with its subcategories nested; a leaf has an empty Subcategories.
		/// </summary>
		public static Category GetCategoryTree(SecurityContext sc, string libraryName, string domainName)
		{
			lock (s_lock)
			{
				ServerLibrary library = Find(libraryName);
				return CopyTree(library, library.DomainRoots[domainName], domainName);
			}
		}

		/// <summary>
		/// The library's contents as XML: Category elements nested as the tree, each family inside
		/// the category that its FamilyParameters packet names.
		/// </summary>
		public static string GetTableOfContents(SecurityContext sc, string libraryName)
		{
			lock (s_lock)
			{
				ServerLibrary library = Find(libraryName);
				XmlDocument toc = new XmlDocument();
				XmlElement root = toc.CreateElement("TableOfContents");
				root.SetAttribute("Library", libraryName);
				toc.AppendChild(root);
				Dictionary<Guid, XmlElement> categoryElements = new Dictionary<Guid, XmlElement>();
				foreach (Domain domain in library.Domains.Where(domain => library.DomainRoots.ContainsKey(domain.Name)))
				{
					AppendCategory(library, root, library.DomainRoots[domain.Name], domain.Name, categoryElements);
				}
				foreach (ObjectData family in library.Families.Values)
				{
					XmlElement familyElement = toc.CreateElement("Family");
					familyElement.SetAttribute("InternalName", family.Id.ToString());
					familyElement.SetAttribute("DisplayName", PacketRoot(family, "NewFamilyXML")?.GetAttribute("DisplayName"));
					string categoryName = PacketRoot(family, "FamilyParameters")?.GetAttribute("CategoryName");
					categoryElements[new Guid(categoryName)].AppendChild(familyElement);
				}
				return toc.OuterXml;
			}
		}

		public static void SetObjectData(SecurityContext sc, string libraryName, ObjectData objectData)
		{
			lock (s_lock)
			{
				Find(libraryName).Families[objectData.Id] = Copy(objectData);
			}
		}

		public static void DeleteObject(SecurityContext sc, string libraryName, Guid objectId)
		{
			lock (s_lock)
			{
				FindFamily(libraryName, objectId);
				Find(libraryName).Families.Remove(objectId);
			}
		}

		public static ObjectData GetAllObjectData(SecurityContext sc, string libraryName, Guid objectId, string typeNamespace, string typeName, string[][] aspectFilter)
		{
			lock (s_lock)
			{
				return Copy(FindFamily(libraryName, objectId));
			}
		}

		/// <summary>
		/// The bytes of the family's packet of that aspect and index, or null with no such packet. A
		/// null index and an empty one name the same packet.
		/// </summary>
		public static FamilyAspect GetFamilyAspect(SecurityContext sc, string libraryName, Guid familyId, string aspect, string index, ref byte[] data)
		{
			lock (s_lock)
			{
				ObjectDataPacket packet = FindFamily(libraryName, familyId).Packets.FirstOrDefault(candidate => candidate.Aspect == aspect && (candidate.Index ?? "") == (index ?? ""));
				if (packet == null)
				{
					return null;
				}
				data = (byte[])packet.Data?.Clone();
				return new FamilyAspect { Index = packet.Index };
			}
		}

		public static string[] GetObjectDataIndexes(SecurityContext sc, string libraryName, Guid objectId, string typeNamespace, string typeName, string aspectNamespace, string aspect)
		{
			lock (s_lock)
			{
				return FindFamily(libraryName, objectId).Packets.Where(packet => packet.Namespace == aspectNamespace && packet.Aspect == aspect).Select(packet => packet.Index).ToArray();
			}
		}

		private static ServerLibrary Find(string libraryName)
		{
			ServerLibrary library;
			if (!s_libraries.TryGetValue(libraryName, out library))
			{
				throw new ArgumentException("No library " + libraryName + " on the server.");
			}
			return library;
		}

		private static ObjectData FindFamily(string libraryName, Guid familyId)
		{
			ObjectData family;
			if (!Find(libraryName).Families.TryGetValue(familyId, out family))
			{
				throw new ArgumentException("No object " + familyId + " in library " + libraryName + ".");
			}
			return family;
		}

		private static Category CopyTree(ServerLibrary library, Guid categoryId, string domainName)
		{
			Category copy = library.Categories[categoryId].Copy();
			copy.DomainName = domainName;
			copy.Subcategories = library.Children[categoryId].Select(childId => CopyTree(library, childId, domainName)).ToArray();
			return copy;
		}

		private static void AppendCategory(ServerLibrary library, XmlElement parent, Guid categoryId, string domainName, Dictionary<Guid, XmlElement> categoryElements)
		{
			Category category = library.Categories[categoryId];
			XmlElement element = parent.OwnerDocument.CreateElement("Category");
			element.SetAttribute("InternalName", categoryId.ToString());
			element.SetAttribute("Domain", domainName);
			if (category.LastModDateSpecified)
			{
				element.SetAttribute("VersionTime", category.LastModDate.ToString("o"));
			}
			element.SetAttribute("DisplayName", category.DisplayName1 ?? category.DisplayName?.FirstOrDefault()?.Value1 ?? "");
			element.SetAttribute("Library", library.Info.Name);
			parent.AppendChild(element);
			categoryElements.Add(categoryId, element);
			foreach (Guid childId in library.Children[categoryId])
			{
				AppendCategory(library, element, childId, domainName, categoryElements);
			}
		}

		private static XmlElement PacketRoot(ObjectData family, string aspect)
		{
			ObjectDataPacket packet = family.Packets.FirstOrDefault(candidate => candidate.Aspect == aspect && candidate.Xml != null);
			if (packet == null)
			{
				return null;
			}
			XmlDocument document = new XmlDocument();
			document.LoadXml(packet.Xml);
			return document.DocumentElement;
		}

		private static LibraryInfo Copy(LibraryInfo info)
		{
			return new LibraryInfo { Name = info.Name, DisplayName = info.DisplayName, LongId = info.LongId, IsReadOnly = info.IsReadOnly, IsStandard = info.IsStandard };
		}

		private static ObjectData Copy(ObjectData objectData)
		{
			return new ObjectData
			{
				Id = objectData.Id,
				TypeName = objectData.TypeName,
				TypeNamespace = objectData.TypeNamespace,
				Packets = objectData.Packets.Select(packet => new ObjectDataPacket { Aspect = packet.Aspect, Namespace = packet.Namespace, Index = packet.Index, Type = packet.Type, Data = (byte[])packet.Data?.Clone(), Xml = packet.Xml }).ToArray(),
			};
		}
	}
}
