/*
 * Checks CopyFamToLibProc.CopyFamilies, which copies families by id from the source libraries into
 * a destination library, with their categories and data packets. xUnit builds a new instance for
 * each test, so the constructor gives every test three fresh libraries. The two sources share one
 * Root, and each has its own category and a family with an Icon packet. Results are read back from
 * the destination's table-of-contents XML and its Icon aspects, and the copy reports through the
 * ref cancel flag and the ref list of copied ids.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using C4;
using CCServerProxies.Content;
using Xunit;

public class CopyFamiliesTests
{
	private readonly string m_first = ServerData.AddLibrary(), m_second = ServerData.AddLibrary(), m_dest = ServerData.AddLibrary();
	private readonly Category m_cat1, m_cat2;
	private readonly Guid m_fam1, m_fam2;

	public CopyFamiliesTests()
	{
		Category root = ServerData.NewCategory("Mech", "Root");
		foreach (string library in new[] { m_first, m_second })
		{
			ServerData.AddDomain(library, "Mech");
			ServerData.AddCategory(library, null, root);
		}
		m_cat1 = ServerData.AddCategory(m_first, root, ServerData.NewCategory("Mech", "Cat1"));
		m_cat2 = ServerData.AddCategory(m_second, root, ServerData.NewCategory("Mech", "Cat2"));
		m_fam1 = ServerData.AddFamily(m_first, m_cat1, "Bolt", ServerData.BytesPacket("Icon", null, new byte[] { 1, 2 }));
		m_fam2 = ServerData.AddFamily(m_second, m_cat2, "Nut", ServerData.BytesPacket("Icon", null, new byte[] { 3 }));
	}

	/// <summary>
	/// Both sources are always passed, so the method itself has to find which library holds each
	/// family; copied starts null and the call fills it.
	/// </summary>
	private string[] Copy(string[] familyIds, string dest, ref bool cancel, bool progBar = false)
	{
		string[] copied = null;
		new CopyFamToLibProc(ServerData.Sc, progBar).CopyFamilies(familyIds, new[] { m_first, m_second }, dest, false, ref cancel, ref copied);
		return copied;
	}

	private XmlDocument DestToc()
	{
		XmlDocument toc = new XmlDocument();
		toc.LoadXml(ContentServiceMethods.GetTableOfContents(ServerData.Sc, m_dest));
		return toc;
	}

	private byte[] DestIcon(Guid familyId)
	{
		byte[] icon = null;
		ContentServiceMethods.GetFamilyAspect(ServerData.Sc, m_dest, familyId, "Icon", null, ref icon);
		return icon;
	}

	[Fact]
	public void CopiesFamiliesFromTwoLibrariesUnderTheirCategories()
	{
		// Starting with true shows that the call resets cancel when the copy succeeds.
		bool cancel = true;
		string[] copied = Copy(new[] { m_fam1.ToString(), m_fam2.ToString() }, m_dest, ref cancel, progBar: true);

		Assert.False(cancel);
		// Ids come back in the order they were requested.
		Assert.Equal(new[] { m_fam1.ToString(), m_fam2.ToString() }, copied);
		XmlDocument toc = DestToc();
		// The family's parent node in the table of contents is its category, which keeps its
		// display name from the source.
		Assert.Equal("Cat1", toc.SelectSingleNode($"//Family[@InternalName='{m_fam1}']/../@DisplayName").Value);
		Assert.Equal("Nut", toc.SelectSingleNode($"//Category[@InternalName='{m_cat2.InternalName}']/Family/@DisplayName").Value);
		Assert.Equal(new byte[] { 1, 2 }, DestIcon(m_fam1));
		Assert.Equal(new byte[] { 3 }, DestIcon(m_fam2));
	}

	[Fact]
	public void AFamilyTheDestinationHadIsReplacedNotDoubled()
	{
		bool cancel = false;
		Copy(new[] { m_fam1.ToString() }, m_dest, ref cancel);
		ObjectData changed = ContentServiceMethods.GetAllObjectData(ServerData.Sc, m_first, m_fam1, null, null, null);
		// Index 2 is the Icon packet when packets come back in the order ServerData.AddFamily
		// stored them, after FamilyParameters and NewFamilyXML.
		changed.Packets[2].Data = new byte[] { 9 };
		ContentServiceMethods.SetObjectData(ServerData.Sc, m_first, changed);

		string[] copied = Copy(new[] { m_fam1.ToString() }, m_dest, ref cancel);

		Assert.Equal(new[] { m_fam1.ToString() }, copied);
		// The second copy replaces the family: it has one entry in the table of contents, now with
		// the changed icon.
		Assert.Equal(1, DestToc().SelectNodes($"//Family[@InternalName='{m_fam1}']").Count);
		Assert.Equal(new byte[] { 9 }, DestIcon(m_fam1));
	}

	[Fact]
	public void NoFamilyFoundCancelsWithAnEmptyList()
	{
		bool cancel = false;

		string[] copied = Copy(new[] { Guid.NewGuid().ToString() }, m_dest, ref cancel);

		Assert.True(cancel);
		// The list is empty, not null, when nothing is copied.
		Assert.Empty(copied);
	}

	[Fact]
	public void AFailureClosesTheProgressFormAndRethrows()
	{
		bool cancel = false;
		CopyFamToLibProc proc = new CopyFamToLibProc(ServerData.Sc, true);
		string[] copied = null;

		// An unknown destination library name fails with KeyNotFoundException.
		Assert.Throws<KeyNotFoundException>(() => proc.CopyFamilies(new[] { m_fam1.ToString() }, new[] { m_first }, "no such library", false, ref cancel, ref copied));

		// The form is private, so reflection reads m_progBar to check that the failure path
		// disposed it.
		Form progBar = (Form)typeof(CopyFamToLibProc).GetField("m_progBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proc);
		Assert.True(progBar.IsDisposed);
	}
}
