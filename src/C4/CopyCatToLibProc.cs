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

		private ValueType m_destLib;

		private Dictionary<string, List<CatStack>> m_mapDomToCatTrees;

		private Dictionary<string, Dictionary<string, Domain>> m_mapLibToDomains;

		private Dictionary<string, Dictionary<string, CatStack>> m_mapLibToCatTrees;

		private Dictionary<string, Domain> m_allDomains;

		private XmlNode m_catsFromTOC;

		private Dictionary<string, CategoryTocInfo> m_destLibCatInfos;

		private Dictionary<string, CatStack> m_mergedCategories;

		private Dictionary<string, CategoryTocInfo> m_catsToBeCopied;

		private bool m_bProgBar;

		private string m_strProgress;

		private int m_progressCounter;

		private CopyToProgressBarForm m_progBar;

		private ResourceManagerUtil m_resMU;

		/// <summary>
		/// The progress form is not created here.
		/// </summary>
		public CopyCatToLibProc(SecurityContext cntxt, [MarshalAs(UnmanagedType.U1)] bool bProgBar)
		{
			m_sc = cntxt;
			m_cntr = new ManagedCentrum();
			m_bProgBar = bProgBar;
			m_resMU = new ResourceManagerUtil();
		}

		/// <summary>
		/// Hidden domains are copied before visible ones. Exceptions from the visible step are
		/// caught, and only the progress form is closed.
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
			}
		}

		/// <summary>
		/// Every category tree whose domain is not visible is copied whole. m_allDomains must hold
		/// each domain name.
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
		/// For each requested id, the chain from root to that category is copied first so parents
		/// exist. When subcategories are requested, the category and its subtree follow.
		/// </summary>
		private void CopyVisibleDomainsAndCategories()
		{
			foreach (string catId in m_srcCats)
			{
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
			if (m_bProgBar)
			{
				m_progBar.CloseForm();
			}
		}

		/// <summary>
		/// Returns the first merged tree holding the id, or null.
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

		/// <summary>
		/// Wrapping the proxy clears its Subcategories.
		/// </summary>
		private void AddCategoryTree(Category catTree)
		{
			CatStack catStack = new CatStack(catTree, null);
			List<CatStack> linearized = new List<CatStack>();
			catStack.LinearizeTree(linearized);
			AddCategoryTree(linearized);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
		}

		/// <summary>
		/// Standard dispose pattern. Finalization is suppressed after cleanup.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
