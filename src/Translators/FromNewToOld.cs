/*
 * Declares an empty public class, with warnings for missing XML comments turned off.
 */
using Connectivity.Library.Common;

#pragma warning disable 1591

namespace Translators
{
	public class FromNewToOld
	{
	}
}
