/*
 * Builds a tree of CatStack nodes from a server Category and its Subcategories, with parent links.
 * It also merges several such trees by InternalName, flattens them in preorder, builds root paths
 * and finds nodes by Guid or Guid string. CopyCatToLibProc relies on preorder, in which a parent
 * always comes before its children. Defining DEBUG keeps the Debug.WriteLine call in MergeTrees
 * compiled in.
 */
#define DEBUG
using CCServerProxies.Content;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace C4
{
	internal partial class CatStack
	{
		/// <summary>
		/// Null for a root. MergeTrees re-points it at the node stored for the parent's id.
		/// </summary>
		public CatStack m_parent;

		public CCServerProxies.Content.Category Category;

		public readonly List<CatStack> m_childs;

		/// <summary>
		/// Wraps the whole subtree recursively, so every Subcategories along the way must be
		/// non-null. Afterwards the structure lives only in m_childs, because the Category's own
		/// Subcategories is set to null.
		/// </summary>
		public CatStack(CCServerProxies.Content.Category cat, CatStack parent)
		{
			m_childs = new List<CatStack>();
			Category = cat;
			m_parent = parent;
			foreach (CCServerProxies.Content.Category subcategory in cat.Subcategories)
			{
				m_childs.Add(new CatStack(subcategory, this));
			}
			Category.Subcategories = null;
		}

		/// <summary>
		/// Merges several trees keyed by InternalName. A parent always precedes its children in the
		/// linearized order, so the parent lookup succeeds. A duplicate's category replaces the
		/// stored node's category, which keeps its place in the tree, only when both dates are
		/// specified and the new one is later.
		/// </summary>
		public static CatStack MergeTrees(List<CatStack> catHolderRoots)
		{
			try
			{
				// The first node seen for an id is the one kept. Example: trees R→X and R→Y keep
				// the first tree's R. Y's parent id is R, so Y is attached under that R, which
				// then holds both X and Y.
				Dictionary<Guid, CatStack> mergedCats = new Dictionary<Guid, CatStack>();
				foreach (CatStack root in catHolderRoots)
				{
					List<CatStack> linearized = new List<CatStack>();
					root.LinearizeTree(linearized);
					foreach (CatStack cat in linearized)
					{
						if (!mergedCats.ContainsKey(cat.Category.InternalName))
						{
							mergedCats.Add(cat.Category.InternalName, cat);
							if (cat.m_parent != null)
							{
								CatStack parent = mergedCats[cat.m_parent.Category.InternalName];
								// A node from the first tree is already in its parent's list, and
								// this check stops it being added a second time.
								if (!parent.m_childs.Contains(cat))
								{
									parent.m_childs.Add(cat);
								}
								cat.m_parent = parent;
							}
						}
						else
						{
							CatStack existing = mergedCats[cat.Category.InternalName];
							CCServerProxies.Content.Category newCat = cat.Category;
							if (newCat.LastModDateSpecified)
							{
								CCServerProxies.Content.Category oldCat = existing.Category;
								if (oldCat.LastModDateSpecified && newCat.LastModDate > oldCat.LastModDate)
								{
									existing.Category = newCat;
								}
							}
						}
					}
				}
				// A root is a node left with a null parent. An empty input list returns null.
				foreach (CatStack cat in mergedCats.Values)
				{
					if (cat.m_parent == null)
					{
						return cat;
					}
				}
				return null;
			}
			catch (Exception ex)
			{
				// Logged, then rethrown with its original stack trace.
				Debug.WriteLine(ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Appends this node and then each child's subtree, without clearing res first.
		/// </summary>
		public void LinearizeTree(List<CatStack> res)
		{
			res.Add(this);
			foreach (CatStack child in m_childs)
			{
				child.LinearizeTree(res);
			}
		}

		/// <summary>
		/// Example: for R→A→B, calling this on B fills the list with [R, A, B].
		/// </summary>
		public void GetPathToRoot(List<Guid> pathToRoot)
		{
			pathToRoot.Clear();
			GetPathToRootReverse(pathToRoot);
			pathToRoot.Reverse();
		}

		/// <summary>
		/// Appends this node's id, then its parent's, up to the root.
		/// </summary>
		public void GetPathToRootReverse(List<Guid> pathToRoot)
		{
			pathToRoot.Add(Category.InternalName);
			if (m_parent != null)
			{
				m_parent.GetPathToRootReverse(pathToRoot);
			}
		}

		/// <summary>
		/// Descends only through nodes whose ids are listed. Given a list from GetPathToRoot, it
		/// yields the chain from the root down to that node, root first.
		/// </summary>
		public void GetLinearizedSubtree(List<Guid> subtreeDescription, List<CatStack> res)
		{
			if (subtreeDescription.Contains(Category.InternalName))
			{
				res.Add(this);
				foreach (CatStack child in m_childs)
				{
					child.GetLinearizedSubtree(subtreeDescription, res);
				}
			}
		}

		/// <summary>
		/// Dictionary.Add throws if an InternalName appears twice in the subtree.
		/// </summary>
		public void CreateHash(Dictionary<Guid, CatStack> res)
		{
			res.Add(Category.InternalName, this);
			foreach (CatStack child in m_childs)
			{
				child.CreateHash(res);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsOneOf(string[] catIds)
		{
			// Each string is parsed as a Guid, so malformed text throws FormatException. An empty
			// array returns false.
			foreach (string catId in catIds)
			{
				Guid catGuid = new Guid(catId);
				if (Contains(catGuid))
				{
					return true;
				}
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Contains(Guid catId)
		{
			if (catId == Category.InternalName)
			{
				return true;
			}
			foreach (CatStack child in m_childs)
			{
				if (child.Contains(catId))
				{
					return true;
				}
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Contains(string catId)
		{
			Guid catGuid = new Guid(catId);
			return Contains(catGuid);
		}

		public CatStack FindSubCat(string catId)
		{
			Guid catGuid = new Guid(catId);
			return FindSubCat(catGuid);
		}

		/// <summary>
		/// Searches in preorder and returns the first match, or null if there is none.
		/// </summary>
		public CatStack FindSubCat(Guid catId)
		{
			if (Category.InternalName == catId)
			{
				return this;
			}
			foreach (CatStack child in m_childs)
			{
				CatStack found = child.FindSubCat(catId);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
