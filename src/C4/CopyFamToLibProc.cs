/*
 * Copies families from source libraries into a destination library. Initialize shows the progress
 * form, joins every source table of contents into one document and assigns each family to the
 * first source library that lists it. PrepareCategories then has CopyCatToLibProc create the
 * categories that hold those families. ProcessCopyFamilies replaces or creates each family from
 * its source's object data. The combined document m_toc and the family-to-library pairs link the
 * three steps in that order.
 */
using CCServerProxies.Content;
using CCServerProxies.Security;
using Connectivity.Library.Client.ContentCenter.Browse;
using Connectivity.Library.Common.Resources;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;

namespace C4
{
	internal partial class CopyFamToLibProc
	{
		private SecurityContext m_sc;

		/// <summary>
		/// Boxed KeyValuePairs of family id and source library id, for found families only, in
		/// request order.
		/// </summary>
		private ValueType[] m_srcFamsToLibs;

		private Dictionary<string, string> m_srcLibs;

		private ValueType m_destLib;

		private bool m_bMergeAllAvailableSrcLibs;

		private ManagedCentrum m_cntr;

		private Dictionary<string, string> m_displayNames;

		/// <summary>
		/// A root TableOfContents element holding imported copies of each source library's table of
		/// contents, in sourceLibsIds order.
		/// </summary>
		private XmlDocument m_toc;

		private bool m_bProgBar;

		private string m_strProgress;

		private CopyToProgressBarForm m_progBar;

		private ResourceManagerUtil m_resMU;

		public CopyFamToLibProc(SecurityContext sc, [MarshalAs(UnmanagedType.U1)] bool bProgBar)
		{
			m_sc = sc;
			m_cntr = new ManagedCentrum();
			m_bProgBar = bProgBar;
			m_resMU = new ResourceManagerUtil();
		}

		public void CopyFamilies(string[] familyIds, string[] sourceLibsIds, string destLibId, [MarshalAs(UnmanagedType.U1)] bool bMergeAllAvailableSrcLibs, ref bool bSelectCancel, ref string[] retFams)
		{
			try
			{
				if (!Initialize(familyIds, sourceLibsIds, destLibId, bMergeAllAvailableSrcLibs))
				{
					// Nothing is copied, and the caller sees an empty result with bSelectCancel
					// set.
					retFams = new string[0];
					bSelectCancel = true;
					return;
				}
				bSelectCancel = false;
				PrepareCategories();
				ProcessCopyFamilies(ref retFams);
			}
			catch (Exception ex)
			{
				if (m_bProgBar)
				{
					m_progBar.CloseForm();
				}
				throw ex;
			}
		}

		/// <summary>
		/// Finds each family in the first source library, in the order given, whose contents list
		/// it. Returns false when none of them is found.
		/// </summary>
		private bool Initialize(string[] familyIds, string[] sourceLibsIds, string destLibId, bool bMergeAllAvailableSrcLibs)
		{
			// The form comes first, so that a failure further on can close it.
			if (m_bProgBar)
			{
				m_strProgress = m_resMU.GetString("CopyFamilyProgress");
				m_progBar = new CopyToProgressBarForm();
				m_progBar.Show();
			}
			m_bMergeAllAvailableSrcLibs = bMergeAllAvailableSrcLibs;
			Dictionary<string, string> libDisplayNames = CopyCatToLibProc.GetLibDisplayNames(m_sc);
			m_srcLibs = new Dictionary<string, string>();
			foreach (string srcLibId in sourceLibsIds)
			{
				// An id the server does not list throws KeyNotFoundException.
				m_srcLibs.Add(srcLibId, libDisplayNames[srcLibId]);
			}
			m_destLib = new KeyValuePair<string, string>(destLibId, libDisplayNames[destLibId]);

			m_toc = new XmlDocument();
			m_toc.AppendChild(m_toc.CreateElement("TableOfContents"));
			List<XmlNode> srcTocs = new List<XmlNode>();
			foreach (string srcLibId in sourceLibsIds)
			{
				XmlDocument srcToc = new XmlDocument();
				srcToc.LoadXml(ContentServiceMethods.GetTableOfContents(m_sc, srcLibId));
				// AppendChild returns the imported node, so srcTocs[i] is the copy belonging to
				// sourceLibsIds[i].
				srcTocs.Add(m_toc.DocumentElement.AppendChild(m_toc.ImportNode(srcToc.DocumentElement, true)));
			}

			List<ValueType> srcFamsToLibs = new List<ValueType>();
			List<string> foundFamIds = new List<string>();
			foreach (string famId in familyIds)
			{
				// Earlier source libraries take priority. Example: with sources [L1, L2, L3] and
				// family F listed in L2 and L3, F maps to L2.
				for (int i = 0; i < sourceLibsIds.Length; i++)
				{
					// The leading dot limits the search to this library's copy only.
					if (srcTocs[i].SelectSingleNode($".//Family[@InternalName=\"{famId}\"]") != null)
					{
						srcFamsToLibs.Add(new KeyValuePair<string, string>(famId, sourceLibsIds[i]));
						foundFamIds.Add(famId);
						break;
					}
				}
			}
			m_srcFamsToLibs = srcFamsToLibs.ToArray();
			// Display names come from the combined document, where the first match in document
			// order is taken.
			GetFamsDisplayNames(foundFamIds.ToArray());
			return m_srcFamsToLibs.Length > 0;
		}

		/// <summary>
		/// Makes the categories that hold the families exist in the destination, copied without
		/// their subcategories.
		/// </summary>
		private void PrepareCategories()
		{
			List<string> catIds = new List<string>();
			// When merging, every source library feeds the category copy. Otherwise only the
			// libraries holding a requested family do.
			List<string> srcLibIds = m_bMergeAllAvailableSrcLibs ? new List<string>(m_srcLibs.Keys) : new List<string>();
			foreach (KeyValuePair<string, string> famToLib in m_srcFamsToLibs)
			{
				// The first match in document order comes from the same library that Initialize
				// picked, because both follow sourceLibsIds order.
				XmlNode famNode = m_toc.SelectSingleNode($"//Family[@InternalName=\"{famToLib.Key}\"]");
				// The family element's parent must carry InternalName, and its value is taken as
				// the category id.
				string catId = famNode.ParentNode.Attributes["InternalName"].Value;
				if (!catIds.Contains(catId))
				{
					catIds.Add(catId);
				}
				if (!srcLibIds.Contains(famToLib.Value))
				{
					srcLibIds.Add(famToLib.Value);
				}
			}
			string destLibId = ((KeyValuePair<string, string>)m_destLib).Key;
			// Runs with no progress form and without subcategories, and passes the merge flag on
			// for updating newer categories.
			new CopyCatToLibProc(m_sc, false).CopyCategories(catIds.ToArray(), srcLibIds.ToArray(), destLibId, false, m_bMergeAllAvailableSrcLibs);
		}

		/// <summary>
		/// Copies each family's whole object data under the same id, replacing a family that the
		/// destination already has.
		/// </summary>
		private void ProcessCopyFamilies(ref string[] retFams)
		{
			string destLibId = ((KeyValuePair<string, string>)m_destLib).Key;
			XmlDocument destToc = new XmlDocument();
			// Read once, after the categories have been prepared and before any family is deleted.
			destToc.LoadXml(ContentServiceMethods.GetTableOfContents(m_sc, destLibId));
			List<string> copiedFams = new List<string>();
			foreach (KeyValuePair<string, string> famToLib in m_srcFamsToLibs)
			{
				if (m_bProgBar)
				{
					// m_strProgress is used as a format string with the family's display name as
					// argument, and the step counts from 1.
					m_progBar.SetProgress(string.Format(m_strProgress, m_displayNames[famToLib.Key]), copiedFams.Count + 1);
				}
				// An existing family is deleted first, so that SetObjectData writes it fresh under
				// the same id.
				if (destToc.SelectSingleNode($"//Family[@InternalName=\"{famToLib.Key}\"]") != null)
				{
					ServerDeleteFamily(destLibId, famToLib.Key);
				}
				ObjectData famData = ContentServiceMethods.GetAllObjectData(m_sc, famToLib.Value, new Guid(famToLib.Key), Module1.LibrarySchemaNamespace, Module1.FamilyTypeName, null);
				ContentServiceMethods.SetObjectData(m_sc, destLibId, famData);
				copiedFams.Add(famToLib.Key);
			}
			retFams = copiedFams.ToArray();
			if (m_bProgBar)
			{
				m_progBar.CloseForm();
			}
		}

		private void ServerDeleteFamily(string libAttName, string familyId)
		{
			// A malformed id throws FormatException before any server call.
			Guid familyGuid = new Guid(familyId);
			CCServerProxies.Content.ContentServiceMethods.DeleteObject(m_sc, libAttName, familyGuid);
		}

		private void GetFamsDisplayNames(string[] famIds)
		{
			m_displayNames = new Dictionary<string, string>();
			foreach (string famId in famIds)
			{
				string xpath = $"//Family[@InternalName=\"{famId}\"]";
				XmlNode famNode = m_toc.SelectSingleNode(xpath);
				// Repeated ids are looked up only once.
				if (!m_displayNames.ContainsKey(famId))
				{
					// A family without a DisplayName attribute gets no entry, so the progress
					// lookup for it would throw KeyNotFoundException.
					foreach (XmlAttribute attribute in famNode.Attributes)
					{
						if (attribute.Name == "DisplayName")
						{
							m_displayNames.Add(famId, attribute.Value.ToString());
						}
					}
				}
			}
		}
	}
}
