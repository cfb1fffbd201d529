// Stand-in for the client's content package: objects, their types and the packets they carry.
using System;
using System.Collections.Generic;
using System.Xml;

namespace Connectivity.Library.Common.ContentCenter.Objects.ContentPackage
{
	public class Package
	{
		public List<PackageObject> Objects { get; } = new List<PackageObject>();

		public PackageObject AddObject()
		{
			PackageObject packageObject = new PackageObject();
			Objects.Add(packageObject);
			return packageObject;
		}
	}

	public class PackageObject
	{
		public List<PackageObjectType> ObjectTypes { get; } = new List<PackageObjectType>();

		public PackageObjectType AddObjectType()
		{
			PackageObjectType objectType = new PackageObjectType();
			ObjectTypes.Add(objectType);
			return objectType;
		}
	}

	public class PackageObjectType
	{
		public string TypeName { get; set; }
		public string TypeNamespace { get; set; }
		public List<PackagePacket> PacketsRef { get; } = new List<PackagePacket>();

		public void AddPacket(PackagePacket packet)
		{
			PacketsRef.Add(packet);
		}

		public PackagePacket AddPacket(string aspect, string aspectNamespace)
		{
			PackagePacket packet = new PackagePacket { PacketAspect = aspect, PacketNamespace = aspectNamespace };
			PacketsRef.Add(packet);
			return packet;
		}

		/// <summary>
		/// A null index and an empty one name the same packet.
		/// </summary>
		public PackagePacket GetPacket(string aspect, string aspectNamespace, string index)
		{
			return PacketsRef.Find(packet => packet.Is(aspect, aspectNamespace, index));
		}

		public void RemoveAspect(string aspect, string aspectNamespace, string index)
		{
			PacketsRef.RemoveAll(packet => packet.Is(aspect, aspectNamespace, index));
		}
	}

	public class PackagePacket : ICloneable
	{
		public string PacketAspect { get; set; }
		public string PacketNamespace { get; set; }
		public string PacketIndex { get; set; }
		public string PacketType { get; set; }
		public PacketData Data { get; private set; } = new PacketData();

		internal bool Is(string aspect, string aspectNamespace, string index)
		{
			return PacketAspect == aspect && PacketNamespace == aspectNamespace && (PacketIndex ?? "") == (index ?? "");
		}

		public object Clone()
		{
			PackagePacket copy = (PackagePacket)MemberwiseClone();
			copy.Data = new PacketData { Bytes = (byte[])Data.Bytes?.Clone(), Xml = (XmlDocument)Data.Xml?.Clone() };
			return copy;
		}
	}

	public class PacketData
	{
		public byte[] Bytes { get; set; }
		public XmlDocument Xml { get; set; }

		public void SetDataXML(XmlDocument document)
		{
			Xml = document;
		}
	}
}
