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

		private ValueType[] m_srcFamsToLibs;

		private Dictionary<string, string> m_srcLibs;

		private ValueType m_destLib;

		private bool m_bMergeAllAvailableSrcLibs;

		private ManagedCentrum m_cntr;

		private Dictionary<string, string> m_displayNames;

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

		/// <summary>
		/// When Initialize declines, the method returns an empty list with the cancel flag set. On
		/// error the progress form is closed and the exception is rethrown.
		/// </summary>
		public void CopyFamilies(string[] familyIds, string[] sourceLibsIds, string destLibId, [MarshalAs(UnmanagedType.U1)] bool bMergeAllAvailableSrcLibs, ref bool bSelectCancel, ref string[] retFams)
		{
			try
			{
				if (!Initialize(familyIds, sourceLibsIds, destLibId, bMergeAllAvailableSrcLibs))
				{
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
				// Throwing ex resets its stack trace to this method.
				throw ex;
			}
		}

		/// <summary>
		/// familyId must be a valid GUID string.
		/// </summary>
		private void ServerDeleteFamily(string libAttName, string familyId)
		{
			Guid familyGuid = new Guid(familyId);
			CCServerProxies.Content.ContentServiceMethods.DeleteObject(m_sc, libAttName, familyGuid);
		}

		/// <summary>
		/// Each family id must exist in the table of contents, or the attribute loop fails on null.
		/// Duplicate ids are skipped.
		/// </summary>
		private void GetFamsDisplayNames(string[] famIds)
		{
			m_displayNames = new Dictionary<string, string>();
			foreach (string famId in famIds)
			{
				// The id is inserted into the XPath as written, so a quote in it changes the
				// query.
				string xpath = $"//Family[@InternalName=\"{famId}\"]";
				XmlNode famNode = m_toc.SelectSingleNode(xpath);
				if (!m_displayNames.ContainsKey(famId))
				{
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
