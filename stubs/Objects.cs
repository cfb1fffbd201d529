// Stand-ins for the client's package helpers and its sign-in: packages to and from the content
// server's object data, and the anonymous session that is all this machine has.
using System;
using System.Xml;
using CCServerProxies.Content;
using CCServerProxies.Security;
using Connectivity.Library.Common.ContentCenter.Objects.ContentPackage;

namespace Connectivity.Library.Common.ContentCenter.Objects
{
	/// <summary>
	/// A plain stand-in for the sign-in service: no one signs in here, so every session is the
	/// anonymous one.
	/// </summary>
	public class SignInUtil
	{
		public SecurityContext GetAnonymousSecurityContext()
		{
			return new SecurityContext();
		}

		public bool IsSignedInAsAnonymous_Quiet()
		{
			return true;
		}
	}

	public static class PackageMarshaler
	{
		public static Package FromProxyObject(ObjectData objectData)
		{
			Package package = new Package();
			PackageObjectType objectType = package.AddObject().AddObjectType();
			objectType.TypeName = objectData.TypeName;
			objectType.TypeNamespace = objectData.TypeNamespace;
			foreach (ObjectDataPacket proxyPacket in objectData.Packets)
			{
				PackagePacket packet = objectType.AddPacket(proxyPacket.Aspect, proxyPacket.Namespace);
				packet.PacketIndex = proxyPacket.Index;
				packet.PacketType = proxyPacket.Type;
				packet.Data.Bytes = proxyPacket.Data;
				if (proxyPacket.Xml != null)
				{
					XmlDocument document = new XmlDocument();
					document.LoadXml(proxyPacket.Xml);
					packet.Data.SetDataXML(document);
				}
			}
			return package;
		}
	}

	public static class DeltaPublisher
	{
		public static void UpdatePacket(ref Package package, string aspect, string index, XmlDocument document)
		{
			GetOrAddPacket(package, aspect, index).Data.SetDataXML(document);
		}

		public static void UpdatePacket(ref Package package, string aspect, string index, byte[] data, string type)
		{
			PackagePacket packet = GetOrAddPacket(package, aspect, index);
			packet.Data.Bytes = data;
			packet.PacketType = type;
		}

		/// <summary>
		/// The packet of that aspect and index in the package's Family object type, in the type's
		/// own namespace.
		/// </summary>
		private static PackagePacket GetOrAddPacket(Package package, string aspect, string index)
		{
			PackageObjectType familyType = package.Objects[0].ObjectTypes.Find(objectType => objectType.TypeName == "Family");
			PackagePacket packet = familyType.GetPacket(aspect, familyType.TypeNamespace, index);
			if (packet == null)
			{
				packet = familyType.AddPacket(aspect, familyType.TypeNamespace);
				packet.PacketIndex = index;
			}
			return packet;
		}
	}
}
