/*
 * Builds and fills content-center packages that describe one family object. A new or copied
 * package gets one object with one object type, and the helpers add, replace or remove packets on
 * that first object type. Family data comes from an XmlElement whose EditStatus and HealthStatus
 * attributes decide what is written. The thumbnail and template helpers read files from disk and
 * pass their bytes to DeltaPublisher.UpdatePacket; category parameters are passed the same way as
 * a generated XML document. Several methods index Objects[0].ObjectTypes[0], so the package must
 * already have that structure, as CreateFamilyPackage gives it.
 */
using System;
using System.IO;
using System.Xml;
using CCServerProxies.Content;
using Connectivity.Library.Common.ContentCenter.Objects;
using Connectivity.Library.Common.ContentCenter.Objects.ContentPackage;

internal partial class Module1
{
    internal const string LibrarySchemaNamespace = "http://www.autodesk.com/msd/plm/schema/library";
    internal const string FamilyTypeName = "Family";
    private const string HealthStatusAspect = "HealthStatus";

    internal static Package CreateFamilyPackage()
    {
        Package package = new Package();
        PackageObjectType objectType = package.AddObject().AddObjectType();
        objectType.TypeName = FamilyTypeName;
        objectType.TypeNamespace = LibrarySchemaNamespace;
        return package;
    }

    /// <summary>
    /// Parses the pointed-to characters as a GUID and fetches all data for that family under an
    /// anonymous security context. The GUID is parsed outside the try block, so a malformed id
    /// throws, while any failure of the fetch or the conversion returns null.
    /// </summary>
    internal static unsafe Package LoadFamilyPackage(SignInUtil su, string libraryName, char* familyID)
    {
        Guid familyGuid = new Guid(new string(familyID));
        try
        {
            return PackageMarshaler.FromProxyObject(ContentServiceMethods.GetAllObjectData(su.GetAnonymousSecurityContext(), libraryName, familyGuid, LibrarySchemaNamespace, FamilyTypeName, (string[][])null));
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// For each Category child, walks down nested Category elements to the deepest one. For
    /// example, in Category &gt; Category &gt; Category the third element is used. Its Domain and
    /// InternalName attributes go into a new FamilyParameters document, which updates the
    /// FamilyParameters packet keyed by that domain. Returns false only when there are no Category
    /// children.
    /// </summary>
    internal static bool AppendCategoryParameters(Package package, XmlElement categoriesNode)
    {
        const string categoryTag = "Category";
        XmlNodeList categories = categoriesNode.SelectNodes(categoryTag);
        if (categories == null || categories.Count == 0)
        {
            return false;
        }

        foreach (XmlNode category in categories)
        {
            XmlNode leaf = category;
            XmlNode child = category;
            while ((child = child.SelectSingleNode(categoryTag)) != null)
            {
                leaf = child;
            }

            XmlElement leafElement = (XmlElement)leaf;
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("FamilyParameters");
            document.AppendChild(root);
            string domain = leafElement.GetAttribute("Domain");
            root.SetAttribute("DomainName", domain);
            string internalName = leafElement.GetAttribute("InternalName");
            root.SetAttribute("CategoryName", internalName);
            XmlElement categoryElement = document.CreateElement("Category");
            root.AppendChild(categoryElement);
            categoryElement.SetAttribute("InternalName", internalName);
            root.SetAttribute("xmlns", "http://www.autodesk.com/msd/plm/schema/library/FamilyParameters.xsd");
            DeltaPublisher.UpdatePacket(ref package, "FamilyParameters", domain, document);
        }
        return true;
    }

    /// <summary>
    /// Builds a new family package holding clones of only the NewFamilyXML and FamilyStrings
    /// packets from the source's first object type. The aspect names are compared
    /// case-insensitively, and every other packet is dropped.
    /// </summary>
    internal static Package CopyFamilyPackage(Package package)
    {
        PackageObjectType sourceType = package.Objects[0].ObjectTypes[0];
        Package copy = new Package();
        PackageObjectType familyType = copy.AddObject().AddObjectType();
        familyType.TypeName = FamilyTypeName;
        familyType.TypeNamespace = LibrarySchemaNamespace;
        PackageObjectType targetType = copy.Objects[0].ObjectTypes[0];

        foreach (PackagePacket packet in sourceType.PacketsRef)
        {
            string aspect = packet.PacketAspect;
            if (string.Compare(aspect, "NewFamilyXML", true) != 0 && string.Compare(aspect, "FamilyStrings", true) != 0)
            {
                continue;
            }
            targetType.AddPacket((PackagePacket)packet.Clone());
        }
        return copy;
    }

    /// <summary>
    /// When updating, bit 1 of EditStatus marks the thumbnail as changed; if it is clear, the icon
    /// is left alone and true is returned.
    /// </summary>
    internal static bool ExtractThumbnailIcon(bool bUpdate, XmlElement eFamily, Package package)
    {
        if (bUpdate && (GetEditStatus(eFamily) & 1) == 0)
        {
            return true;
        }

        XmlNode thumbnail = eFamily.SelectSingleNode("Thumbnail");
        if (thumbnail == null)
        {
            return false;
        }

        XmlNode file = thumbnail.SelectSingleNode("File");
        if (file == null)
        {
            return false;
        }

        string fullFileName = ((XmlElement)file).GetAttribute("FullFileName");
        // The Thumbnail element is removed from eFamily before its file is read, so the XML
        // changes even if adding the file then fails.
        eFamily.RemoveChild(thumbnail);
        return AddFileToPackage(fullFileName, "Icon", null, package);
    }

    /// <summary>
    /// Bit 2 of EditStatus gates templates the same way. Each FamilyTemplate file becomes a
    /// Template packet indexed by its Name. The first failure stops the loop and is returned, and
    /// templates already added stay in the package. An empty FamilyTemplates element returns true.
    /// </summary>
    internal static bool ExtractFamilyTemplates(bool bUpdate, XmlElement eFamily, Package package)
    {
        if (bUpdate && (GetEditStatus(eFamily) & 2) == 0)
        {
            return true;
        }

        XmlNode templates = eFamily.SelectSingleNode("FamilyTemplates");
        if (templates == null)
        {
            return false;
        }

        bool result = true;
        foreach (XmlNode node in templates.SelectNodes("FamilyTemplate"))
        {
            XmlElement template = (XmlElement)node;
            string fileName = template.GetAttribute("FileName");
            string name = template.GetAttribute("Name");
            result = AddFileToPackage(fileName, "Template", name, package);
            if (!result)
            {
                break;
            }
        }
        return result;
    }

    internal static bool UpdateHealthStatus(bool bUpdate, XmlElement eFamily, Package package)
    {
        int editStatus = GetEditStatus(eFamily);
        int healthStatus = GetHealthStatusValue(eFamily);
        PackageObjectType objectType = package.Objects[0].ObjectTypes[0];

        // With neither status set, a new family needs no packet, while an update removes any
        // existing HealthStatus packet.
        if (editStatus == 0 && healthStatus == 0)
        {
            if (!bUpdate)
            {
                return true;
            }
            if (objectType.GetPacket(HealthStatusAspect, LibrarySchemaNamespace, (string)null) != null)
            {
                objectType.RemoveAspect(HealthStatusAspect, LibrarySchemaNamespace, (string)null);
            }
            return true;
        }

        // For example, EditStatus "3" with no HealthStatus gives <HealthStatus Edit="3"
        // Value="0"/>, which then becomes the data of the existing packet or of a newly added one.
        XmlDocument document = new XmlDocument();
        XmlElement root = document.CreateElement("HealthStatus");
        document.AppendChild(root);
        if (editStatus != 0)
        {
            root.SetAttribute("Edit", eFamily.GetAttribute("EditStatus"));
        }
        if (healthStatus != 0)
        {
            root.SetAttribute("Value", eFamily.GetAttribute("HealthStatus"));
        }
        else
        {
            root.SetAttribute("Value", "0");
        }

        PackagePacket packet = objectType.GetPacket(HealthStatusAspect, LibrarySchemaNamespace, (string)null);
        if (packet == null)
        {
            packet = objectType.AddPacket(HealthStatusAspect, LibrarySchemaNamespace);
        }
        packet.Data.SetDataXML(document);
        return true;
    }

    /// <summary>
    /// A missing or empty attribute counts as 0; any other text that is not an integer makes
    /// int.Parse throw.
    /// </summary>
    internal static int GetEditStatus(XmlElement family)
    {
        string value = family.GetAttribute("EditStatus");
        if (!string.IsNullOrEmpty(value))
        {
            return int.Parse(value);
        }
        return 0;
    }

    internal static int GetHealthStatusValue(XmlElement family)
    {
        string value = family.GetAttribute("HealthStatus");
        if (!string.IsNullOrEmpty(value))
        {
            return int.Parse(value);
        }
        return 0;
    }

    /// <summary>
    /// Reads the whole file and updates the packet named aspectName with its bytes. A non-empty
    /// index gets the file extension appended. For example, Name "Small" with file "a.rft" gives
    /// index "Small.rft" and data type "RFT". Returns false for an empty path, a short read, a file
    /// without an extension, or any exception.
    /// </summary>
    internal static bool AddFileToPackage(string fullPath, string aspectName, string index, Package package)
    {
        if (string.IsNullOrEmpty(fullPath))
        {
            return false;
        }

        try
        {
            using (FileStream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                long length = stream.Length;
                int size = (int)length;
                byte[] data = new byte[size];
                if (stream.Read(data, 0, size) != length)
                {
                    return false;
                }
                stream.Close();

                string extension = Path.GetExtension(fullPath);
                if (string.IsNullOrEmpty(extension))
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(index))
                {
                    index = index + extension;
                }

                // Path.GetExtension includes the leading dot, which is stripped here before the
                // extension is upper-cased as the data type.
                int dot = extension.IndexOf('.');
                if (dot != -1)
                {
                    extension = extension.Remove(dot, 1);
                }

                DeltaPublisher.UpdatePacket(ref package, aspectName, index, data, extension.ToUpper());
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
