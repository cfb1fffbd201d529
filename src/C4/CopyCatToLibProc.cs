/*
 * Copies categories from one or more source libraries into a destination library. Initialize reads
 * each source domain's category tree, merges trees of the same domain across libraries, loads the
 * destination's table of contents and creates any missing domains. Next, every hidden domain is
 * copied whole. For each requested visible category, the path from its root down to it is copied,
 * plus its subtree if requested. AddCategoryTree does the server calls and shares
 * m_destLibCatInfos and m_catsToBeCopied across all passes, so that no category is added twice.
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
	internal partial class CopyCatToLibProc : IDisposable
	{
		private SecurityContext m_sc;

		private string[] m_srcCats;

		private string[] m_arrSrcLibs;

		private bool m_bCopySubcategories;

		private bool m_bMerge;

		private ManagedCentrum m_cntr;

		private Dictionary<string, string> m_srcLibs;

		/// <summary>
		/// A boxed KeyValuePair of the destination id and display name, read back by an unboxing
		/// cast.
		/// </summary>
		private ValueType m_destLib;

		/// <summary>
		/// Maps a domain name to one tree per source library that has that domain, in sourceLibIds
		/// order.
		/// </summary>
		private Dictionary<string, List<CatStack>> m_mapDomToCatTrees;

		private Dictionary<string, Dictionary<string, Domain>> m_mapLibToDomains;

		private Dictionary<string, Dictionary<string, CatStack>> m_mapLibToCatTrees;

		/// <summary>
		/// When several libraries share a domain name, the Domain from the last library listed is
		/// kept.
		/// </summary>
		private Dictionary<string, Domain> m_allDomains;

		private XmlNode m_catsFromTOC;

		private Dictionary<string, CategoryTocInfo> m_destLibCatInfos;

		/// <summary>
		/// Maps a domain name to the root returned by MergeTrees for that domain.
		/// </summary>
		private Dictionary<string, CatStack> m_mergedCategories;

		/// <summary>
		/// Categories added to the destination during this run, keyed like m_destLibCatInfos.
		/// </summary>
		private Dictionary<string, CategoryTocInfo> m_catsToBeCopied;

		private bool m_bProgBar;

		private string m_strProgress;

		/// <summary>
		/// Counts every node passed to AddCategoryTree, whether it was added, updated or skipped,
		/// across all passes.
		/// </summary>
		private int m_progressCounter;

		private CopyToProgressBarForm m_progBar;

		private ResourceManagerUtil m_resMU;

		public CopyCatToLibProc(SecurityContext cntxt, [MarshalAs(UnmanagedType.U1)] bool bProgBar)
		{
			m_sc = cntxt;
			m_cntr = new ManagedCentrum();
			m_bProgBar = bProgBar;
			m_resMU = new ResourceManagerUtil();
		}

		/// <summary>
		/// Hidden domains are copied before visible ones. An exception from the visible step closes
		/// the progress form and is rethrown.
		/// </summary>
		public void CopyCategories(string[] catIds, string[] sourceLibIds, string destLibId, [MarshalAs(UnmanagedType.U1)] bool copySubCategories, [MarshalAs(UnmanagedType.U1)] bool merge)
		{
			Initialize(catIds, sourceLibIds, destLibId, copySubCategories, merge);
			CopyHiddenDomainsAndCategories();
			try
			{
				CopyVisibleDomainsAndCategories();
			}
			catch (Exception)
			{
				if (m_bProgBar)
				{
					CopyToProgressBarForm progBar = m_progBar;
					if (progBar != null)
					{
						progBar.CloseForm();
					}
				}
				throw;
			}
		}

		/// <summary>
		/// Copies every node of each hidden domain, whether or not it was requested.
		/// </summary>
		private void CopyHiddenDomainsAndCategories()
		{
			foreach (CatStack catTree in m_mergedCategories.Values)
			{
				if (!m_allDomains[catTree.Category.DomainName].IsVisible)
				{
					List<CatStack> linearized = new List<CatStack>();
					catTree.LinearizeTree(linearized);
					AddCategoryTree(linearized);
				}
			}
		}

		/// <summary>
		/// Example: a request for B in R→A→B adds R, A and B in that order. With subcategories it
		/// also adds B's descendants. B itself is then found in m_catsToBeCopied and skipped.
		/// </summary>
		private void CopyVisibleDomainsAndCategories()
		{
			foreach (string catId in m_srcCats)
			{
				// An id that is in no merged tree returns null here, and the following FindSubCat
				// call then throws NullReferenceException.
				CatStack catTree = GetCatTreeContaining(catId);
				CatStack subCat = catTree.FindSubCat(catId);
				List<Guid> pathToRoot = new List<Guid>();
				subCat.GetPathToRoot(pathToRoot);
				List<CatStack> pathCategories = new List<CatStack>();
				catTree.GetLinearizedSubtree(pathToRoot, pathCategories);
				AddCategoryTree(pathCategories);
				if (m_bCopySubcategories)
				{
					List<CatStack> subtree = new List<CatStack>();
					subCat.LinearizeTree(subtree);
					AddCategoryTree(subtree);
				}
			}
			// The form is closed here only when the loop completes.
			if (m_bProgBar)
			{
				m_progBar.CloseForm();
			}
		}

		/// <summary>
		/// Returns the first tree in dictionary enumeration order that contains the id.
		/// </summary>
		private CatStack GetCatTreeContaining(string catId)
		{
			foreach (CatStack catTree in m_mergedCategories.Values)
			{
				if (catTree.Contains(catId))
				{
					return catTree;
				}
			}
			return null;
		}

		private void AddCategoryTree(CatStack catTree)
		{
			List<CatStack> linearized = new List<CatStack>();
			catTree.LinearizeTree(linearized);
			AddCategoryTree(linearized);
		}

		private void AddCategoryTree(Category catTree)
		{
			CatStack catStack = new CatStack(catTree, null);
			List<CatStack> linearized = new List<CatStack>();
			catStack.LinearizeTree(linearized);
			AddCategoryTree(linearized);
		}

		/// <summary>
		/// Reads the source libraries' domains and category trees and the destination's table of
		/// contents, and gives the destination each source domain that it lacks.
		/// </summary>
		private void Initialize(string[] catIds, string[] sourceLibIds, string destLibId, bool copySubCategories, bool merge)
		{
			m_srcCats = catIds;
			m_arrSrcLibs = sourceLibIds;
			m_bCopySubcategories = copySubCategories;
			m_bMerge = merge;
			Dictionary<string, string> libDisplayNames = GetLibDisplayNames(m_sc);
			m_srcLibs = new Dictionary<string, string>();
			foreach (string srcLibId in sourceLibIds)
			{
				// An id the server does not list throws KeyNotFoundException, and a repeated
				// source id throws on Add.
				m_srcLibs.Add(srcLibId, libDisplayNames[srcLibId]);
			}
			m_destLib = new KeyValuePair<string, string>(destLibId, libDisplayNames[destLibId]);

			m_mapLibToDomains = new Dictionary<string, Dictionary<string, Domain>>();
			m_mapLibToCatTrees = new Dictionary<string, Dictionary<string, CatStack>>();
			m_allDomains = new Dictionary<string, Domain>();
			m_mapDomToCatTrees = new Dictionary<string, List<CatStack>>();
			foreach (string srcLibId in sourceLibIds)
			{
				Dictionary<string, Domain> domains = new Dictionary<string, Domain>();
				Dictionary<string, CatStack> catTrees = new Dictionary<string, CatStack>();
				foreach (Domain domain in ContentServiceMethods.GetDomains(m_sc, srcLibId))
				{
					// One tree per domain per library, each node parented to null at its root.
					CatStack catTree = new CatStack(ContentServiceMethods.GetCategoryTree(m_sc, srcLibId, domain.Name), null);
					domains[domain.Name] = domain;
					catTrees[domain.Name] = catTree;
					m_allDomains[domain.Name] = domain;
					if (!m_mapDomToCatTrees.ContainsKey(domain.Name))
					{
						m_mapDomToCatTrees.Add(domain.Name, new List<CatStack>());
					}
					m_mapDomToCatTrees[domain.Name].Add(catTree);
				}
				m_mapLibToDomains.Add(srcLibId, domains);
				m_mapLibToCatTrees.Add(srcLibId, catTrees);
			}
			m_mergedCategories = new Dictionary<string, CatStack>();
			// Merged per domain, so the same domain in several source libraries becomes a single
			// tree.
			foreach (KeyValuePair<string, List<CatStack>> domainTrees in m_mapDomToCatTrees)
			{
				m_mergedCategories.Add(domainTrees.Key, CatStack.MergeTrees(domainTrees.Value));
			}

			XmlDocument toc = new XmlDocument();
			toc.LoadXml(ContentServiceMethods.GetTableOfContents(m_sc, destLibId));
			m_catsFromTOC = toc.DocumentElement;
			m_destLibCatInfos = new Dictionary<string, CategoryTocInfo>();
			// Selects Category elements at any depth of the destination's table of contents.
			foreach (XmlNode catNode in m_catsFromTOC.SelectNodes("//Category"))
			{
				CategoryTocInfo catInfo = new CategoryTocInfo(catNode);
				// Keyed by the InternalName attribute text, and a repeated name throws.
				m_destLibCatInfos.Add(catInfo.GetInternalName(), catInfo);
			}
			m_catsToBeCopied = new Dictionary<string, CategoryTocInfo>();

			List<string> destDomains = new List<string>();
			foreach (Domain domain in ContentServiceMethods.GetDomains(m_sc, destLibId))
			{
				destDomains.Add(domain.Name);
			}
			// A new domain copies only the name and visibility of the source domain.
			foreach (Domain domain in m_allDomains.Values)
			{
				if (!destDomains.Contains(domain.Name))
				{
					Domain destDomain = new Domain();
					destDomain.Name = domain.Name;
					destDomain.IsVisible = domain.IsVisible;
					ContentServiceMethods.AddDomain(m_sc, destLibId, destDomain);
				}
			}

			// Shown only after all server reads and domain creation have succeeded.
			if (m_bProgBar)
			{
				m_strProgress = m_resMU.GetString("CopyCategoriesProgress");
				m_progBar = new CopyToProgressBarForm();
				m_progBar.Show();
			}
		}

		/// <summary>
		/// Each library on the server, by id, with its display name.
		/// </summary>
		internal static Dictionary<string, string> GetLibDisplayNames(SecurityContext sc)
		{
			Dictionary<string, string> libDisplayNames = new Dictionary<string, string>();
			foreach (LibraryInfo library in ContentServiceMethods.GetLibraries(sc))
			{
				libDisplayNames.Add(library.Name, library.DisplayName);
			}
			return libDisplayNames;
		}

		/// <summary>
		/// Parents must come before their children. A category that the destination lacks is added
		/// under its parent, a root as its domain's root, and recorded in m_catsToBeCopied so it is
		/// added once. One that the destination has is updated only when merging and newer.
		/// </summary>
		private void AddCategoryTree(List<CatStack> catTree)
		{
			string destLibId = ((KeyValuePair<string, string>)m_destLib).Key;
			foreach (CatStack catStack in catTree)
			{
				Category category = catStack.Category;
				// Uses the Guid's ToString text as the key, which must match the TOC's
				// InternalName text for an existing category to be recognised.
				string catId = category.InternalName.ToString();
				CategoryTocInfo catInfo;
				// The destination TOC is checked first, then this run's additions, and catInfo
				// comes from whichever one matches.
				if (!m_destLibCatInfos.TryGetValue(catId, out catInfo) && !m_catsToBeCopied.TryGetValue(catId, out catInfo))
				{
					Guid parentId = catStack.m_parent == null ? Guid.Empty : catStack.m_parent.Category.InternalName;
					ContentServiceMethods.AddCategory(m_sc, destLibId, parentId, category);
					// Records the category's own LastModDate as its timestamp.
					m_catsToBeCopied.Add(catId, new CategoryTocInfo(catId, category.DomainName, category.LastModDate, category.DisplayName1, destLibId));
				}
				else if (m_bMerge && category.LastModDateSpecified && category.LastModDate > (DateTime)catInfo.GetTimestamp())
				{
					// Reached only when the dates are strictly ordered. A category added in this
					// run recorded its own date, so the two compare equal and it is not updated
					// again.
					ContentServiceMethods.UpdateCategory(m_sc, destLibId, category);
				}
				// Progress is advanced for each node, whether or not a server call was made.
				if (m_bProgBar)
				{
					m_progressCounter++;
					m_progBar.SetProgress(m_strProgress, m_progressCounter);
				}
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
