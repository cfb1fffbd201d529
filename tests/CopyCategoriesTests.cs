/*
 * Checks CopyCatToLibProc.CopyCategories, which copies requested categories from one or more
 * source libraries into a destination library. Each test builds its trees with ServerData, runs
 * one copy, and compares the destination tree as a rendered string such as "Root(A(A1,A2),C(C1))".
 * The calls show that each requested category arrives with its ancestors, and that the fourth
 * argument decides whether its subcategories follow. When a category already exists, the newer
 * version replaces it.
 */
using System;
using C4;
using CCServerProxies.Content;
using Xunit;

public class CopyCategoriesTests
{
	[Fact]
	public void CopiesRequestedCategoriesAndHiddenDomainsFromTwoLibraries()
	{
		string first = ServerData.AddLibrary(), second = ServerData.AddLibrary(), dest = ServerData.AddLibrary();
		// The same Root object is added to both sources, so it has one InternalName and the two
		// copies must merge into a single Root.
		Category root = ServerData.NewCategory("Mech", "Root");
		ServerData.AddDomain(first, "Mech");
		ServerData.AddDomain(first, "Hidden", visible: false);
		ServerData.AddDomain(second, "Mech");
		ServerData.AddCategory(first, null, root);
		Category a = ServerData.AddCategory(first, root, ServerData.NewCategory("Mech", "A"));
		ServerData.AddCategory(first, a, ServerData.NewCategory("Mech", "A1"));
		ServerData.AddCategory(first, a, ServerData.NewCategory("Mech", "A2"));
		ServerData.AddCategory(first, root, ServerData.NewCategory("Mech", "B"));
		// No id from the hidden domain is requested, yet the test expects its whole tree to be
		// copied.
		Category h = ServerData.AddCategory(first, null, ServerData.NewCategory("Hidden", "H"));
		ServerData.AddCategory(first, h, ServerData.NewCategory("Hidden", "H1"));
		ServerData.AddCategory(second, null, root);
		Category c = ServerData.AddCategory(second, root, ServerData.NewCategory("Mech", "C"));
		Category c1 = ServerData.AddCategory(second, c, ServerData.NewCategory("Mech", "C1"));

		// A is requested with its subcategories and C1 only as a leaf, so B is left out and C
		// arrives only as C1's parent.
		new CopyCatToLibProc(ServerData.Sc, true).CopyCategories(new[] { a.InternalName.ToString(), c1.InternalName.ToString() }, new[] { first, second }, dest, true, false);

		Assert.Equal("Root(A(A1,A2),C(C1))", ServerData.Tree(dest, "Mech"));
		Assert.Equal("H(H1)", ServerData.Tree(dest, "Hidden"));
		Domain[] domains = ContentServiceMethods.GetDomains(ServerData.Sc, dest);
		// Domains arrive in the destination with their visibility kept, in the order listed.
		Assert.Equal(new[] { "Mech:True", "Hidden:False" }, Array.ConvertAll(domains, domain => domain.Name + ":" + domain.IsVisible));
	}

	[Fact]
	public void WithoutSubcategoriesOnlyThePathIsCopied()
	{
		string source = ServerData.AddLibrary(), dest = ServerData.AddLibrary();
		ServerData.AddDomain(source, "Mech");
		Category root = ServerData.AddCategory(source, null, ServerData.NewCategory("Mech", "Root"));
		Category a = ServerData.AddCategory(source, root, ServerData.NewCategory("Mech", "A"));
		ServerData.AddCategory(source, a, ServerData.NewCategory("Mech", "A1"));

		// With the fourth argument false A1 is not copied, but Root is, as A's parent.
		new CopyCatToLibProc(ServerData.Sc, false).CopyCategories(new[] { a.InternalName.ToString() }, new[] { source }, dest, false, false);

		Assert.Equal("Root(A)", ServerData.Tree(dest, "Mech"));
	}

	[Fact]
	public void MergeUpdatesOnlyNewerCategoriesAndAddsNoneTwice()
	{
		DateTime old = new DateTime(2020, 1, 1), newer = new DateTime(2021, 1, 1);
		string source = ServerData.AddLibrary(), dest = ServerData.AddLibrary();
		// Root and A start with the same older date; later only A gets a newer date in the source,
		// so A's rename comes through and Root's does not.
		Category root = ServerData.NewCategory("Mech", "Root", old);
		Category a = ServerData.NewCategory("Mech", "A", old);
		ServerData.AddDomain(dest, "Mech");
		ServerData.AddCategory(dest, null, root);
		ServerData.AddCategory(dest, root, a);
		ServerData.AddDomain(source, "Mech");
		root.DisplayName1 = "Root renamed";
		ServerData.AddCategory(source, null, root);
		a.DisplayName1 = "A renamed";
		a.LastModDate = newer;
		ServerData.AddCategory(source, root, a);
		ServerData.AddCategory(source, a, ServerData.NewCategory("Mech", "A1"));

		new CopyCatToLibProc(ServerData.Sc, false).CopyCategories(new[] { a.InternalName.ToString() }, new[] { source }, dest, true, true);

		// There is one Root and one A: the categories already present are updated in place rather
		// than added again, and A1 joins under A.
		Assert.Equal("Root(A renamed(A1))", ServerData.Tree(dest, "Mech"));
	}

	[Fact]
	public void ANewerParentInALaterSourceKeepsTheSubcategoriesOfBoth()
	{
		DateTime old = new DateTime(2020, 1, 1), newer = new DateTime(2024, 1, 1);
		string first = ServerData.AddLibrary(), second = ServerData.AddLibrary(), dest = ServerData.AddLibrary();
		ServerData.AddDomain(first, "Mech");
		ServerData.AddDomain(second, "Mech");
		Category root = ServerData.AddCategory(first, null, ServerData.NewCategory("Mech", "Root", old));
		Category gears = ServerData.AddCategory(first, root, ServerData.NewCategory("Mech", "Gears", old));
		Category spur = ServerData.AddCategory(first, gears, ServerData.NewCategory("Mech", "Spur", old));
		ServerData.AddCategory(second, null, root);
		gears.DisplayName1 = "Gears 2024";
		gears.LastModDate = newer;
		// The second source's Gears is newer, so its name wins, but Spur from the first source
		// still stays under it beside Bevel.
		ServerData.AddCategory(second, root, gears);
		Category bevel = ServerData.AddCategory(second, gears, ServerData.NewCategory("Mech", "Bevel", newer));

		new CopyCatToLibProc(ServerData.Sc, false).CopyCategories(new[] { spur.InternalName.ToString(), bevel.InternalName.ToString() }, new[] { first, second }, dest, true, false);

		Assert.Equal("Root(Gears 2024(Spur,Bevel))", ServerData.Tree(dest, "Mech"));
	}

	[Fact]
	public void AFailureInTheVisibleStepReachesTheCaller()
	{
		string source = ServerData.AddLibrary(), dest = ServerData.AddLibrary();
		ServerData.AddDomain(source, "Mech");
		ServerData.AddCategory(source, null, ServerData.NewCategory("Mech", "Root"));

		// The requested id exists in no source, and the exception is expected to come out of
		// CopyCategories rather than be swallowed.
		Assert.ThrowsAny<Exception>(() => new CopyCatToLibProc(ServerData.Sc, true).CopyCategories(new[] { Guid.NewGuid().ToString() }, new[] { source }, dest, false, false));
	}
}
