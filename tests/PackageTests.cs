using Xunit;

public class PackageTests
{
	[Fact]
	public void SignedInAsAnonymous()
	{
		Assert.True(Module1.IsSignedInAsAnonymous());
	}
}
