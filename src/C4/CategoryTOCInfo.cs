/*
 * Holds one category entry from a library's table of contents. It is built either from a Category
 * XML element's attributes or from explicit values. The getters expose the values read-only.
 */
using System;
using System.Xml;

namespace C4
{
	internal class CategoryTocInfo
	{
		private string m_internalName;

		private string m_domain;

		private DateTime m_timestamp;

		private string m_displayName;

		private string m_srcLibId;

		/// <summary>
		/// Any other attributes are ignored. A missing attribute leaves its field null, or
		/// DateTime's default for the timestamp.
		/// </summary>
		public CategoryTocInfo(XmlNode catNode)
		{
			foreach (XmlAttribute attribute in catNode.Attributes)
			{
				if (attribute.Name == "InternalName")
				{
					m_internalName = attribute.Value.ToString();
				}
				if (attribute.Name == "Domain")
				{
					m_domain = attribute.Value.ToString();
				}
				if (attribute.Name == "VersionTime")
				{
					// Parsed with the current culture, so text in an unexpected format throws
					// FormatException.
					DateTime timestamp = DateTime.Parse(attribute.Value.ToString());
					m_timestamp = timestamp;
				}
				if (attribute.Name == "DisplayName")
				{
					m_displayName = attribute.Value.ToString();
				}
				if (attribute.Name == "Library")
				{
					m_srcLibId = attribute.Value.ToString();
				}
			}
		}

		public CategoryTocInfo(string internalName, string domain, DateTime timestamp, string displayName, string srcLibId)
		{
			m_internalName = internalName;
			m_domain = domain;
			m_timestamp = timestamp;
			m_displayName = displayName;
			m_srcLibId = srcLibId;
		}

		public string GetInternalName()
		{
			return m_internalName;
		}

		public string GetDomain()
		{
			return m_domain;
		}

		/// <summary>
		/// Returns the DateTime boxed as ValueType, and callers cast it back to DateTime.
		/// </summary>
		public ValueType GetTimestamp()
		{
			return m_timestamp;
		}

		public string GetDisplayName()
		{
			return m_displayName;
		}

		public string GetSrcLib()
		{
			return m_srcLibId;
		}
	}
}
