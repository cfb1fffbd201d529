// Stand-in for the content server's security proxy: the context that every server call carries.
namespace CCServerProxies.Security
{
	public class SecurityContext
	{
	}
}
