/*
 * Checks how the process-wide centrum combines its main and inherited library configurations with
 * the server's libraries when it is refreshed. Tests set the configurations through ManagedCentrum
 * wrappers, call Refresh, and then read the results back through the native structures via
 * Module1, so the wrappers and the native state must agree. Every ManagedCentrum works on the one
 * native centrum, so each test first sets or clears the configurations it relies on.
 */
using System;
using C4;
using Xunit;

public unsafe class ConfigurationTests
{
	/// <summary>
	/// The library as a native caller finds it in the centrum.
	/// </summary>
	private static Library* FindLibrary(int longId)
	{
		// Scans the native library array linearly and returns null when no entry has the id, which
		// the last test uses to show that a library was dropped.
		Centrum* centrum = Module1.GetCentrum();
		for (int i = 0; i < centrum->LibraryCount; i++)
		{
			if (centrum->Libraries[i]->LongId == longId)
			{
				return centrum->Libraries[i];
			}
		}
		return null;
	}

	private static int LongIdOf(string library)
	{
		// ServerData names libraries by GUID, so the name matches a single entry and yields its
		// server-assigned LongId.
		return Array.Find(CCServerProxies.Content.ContentServiceMethods.GetLibraries(ServerData.Sc), info => info.Name == library).LongId;
	}

	[Fact]
	public void ReadsConfigurationsAndRefreshesLibraries()
	{
		int mainId = LongIdOf(ServerData.AddLibrary(standard: true));
		int inheritedId = LongIdOf(ServerData.AddLibrary(readOnly: true));
		ManagedCentrum centrum = new ManagedCentrum();
		// ReadOnly in the main configuration makes the library read-only even though it was added
		// to the server as writable.
		centrum.GetLibraryConfig().ReadFromXml($"<Config><Library LongId=\"{mainId}\" ReadOnly=\"true\"/></Config>");
		centrum.GetLibraryConfigInherited().ReadFromXml($"<Config><Library LongId=\"{inheritedId}\"/></Config>");

		Assert.True(centrum.Refresh());

		ManagedLibrary main = new ManagedLibrary(FindLibrary(mainId));
		Assert.Equal(mainId, main.GetLongId());
		Assert.True(main.GetIsReadOnly());
		Assert.True(main.GetIsConfigured());
		Assert.True(main.GetIsConfiguredAsMain());
		Assert.False(main.GetIsConfiguredAsInherited());
		Assert.True(main.GetIsAvailable());
		Assert.True(main.GetIsStandard());
		ManagedLibrary inherited = new ManagedLibrary(FindLibrary(inheritedId));
		// This library is read-only because of the server flag, since its configuration entry has
		// no ReadOnly.
		Assert.True(inherited.GetIsReadOnly());
		Assert.False(inherited.GetIsConfiguredAsMain());
		Assert.True(inherited.GetIsConfiguredAsInherited());
		Assert.False(inherited.GetIsStandard());
		// The descriptions follow the configuration XML alone: the main entry says ReadOnly and
		// the inherited entry does not, whatever the server says.
		Assert.True(new ManagedLibraryDescription(Module1.GetMainLibraryConfig(Module1.GetCentrum())->Descriptions).GetIsReadOnly());
		Assert.False(new ManagedLibraryDescription(Module1.GetInheritedLibraryConfig(Module1.GetCentrum())->Descriptions).GetIsReadOnly());
	}

	[Fact]
	public void MalformedXmlThrowsAndKeepsTheConfiguration()
	{
		ManagedLibraryConfig config = new ManagedCentrum().GetLibraryConfig();
		config.ReadFromXml("<Config><Library LongId=\"7\"/></Config>");

		// The failure is a plain Exception with a fixed message, not an XmlException.
		Exception ex = Assert.Throws<Exception>(() => config.ReadFromXml("<Config><Library"));

		Assert.Equal("Failed to read from config xml", ex.Message);
		CLibraryConfig* native = Module1.GetMainLibraryConfig(Module1.GetCentrum());
		// The earlier successful read is still in place, so a failed read leaves the configuration
		// as it was.
		Assert.Equal(1, native->Count);
		Assert.Equal(7, native->Descriptions[0].LongId);
	}

	[Fact]
	public void RefreshFollowsTheConfigurationsAndTheServer()
	{
		int serverId = LongIdOf(ServerData.AddLibrary());
		// The negated id is one the test expects the server not to have, so that library stays
		// configured but unavailable.
		int missingId = -serverId;
		ManagedCentrum centrum = new ManagedCentrum();
		// Cleared so that an inherited entry left by an earlier test can't keep libraries
		// configured.
		centrum.GetLibraryConfigInherited().Clear();
		centrum.GetLibraryConfig().ReadFromXml($"<Config><Library LongId=\"{serverId}\"/><Library LongId=\"{missingId}\"/></Config>");
		centrum.Refresh();

		ManagedLibrary missing = new ManagedLibrary(FindLibrary(missingId));
		Assert.True(missing.GetIsConfigured());
		Assert.False(missing.GetIsAvailable());
		Assert.True(new ManagedLibrary(FindLibrary(serverId)).GetIsConfigured());

		centrum.GetLibraryConfig().Clear();
		centrum.Refresh();

		ManagedLibrary unconfigured = new ManagedLibrary(FindLibrary(serverId));
		Assert.False(unconfigured.GetIsConfigured());
		Assert.False(unconfigured.GetIsConfiguredAsMain());
		Assert.True(unconfigured.GetIsAvailable());
		// Once no configuration names it and the server lacks it, the entry is removed from the
		// centrum entirely.
		Assert.True(FindLibrary(missingId) == null);
	}
}
