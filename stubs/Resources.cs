// Stand-in for the client's resource strings: the progress texts of the copy jobs.
using System.Collections.Generic;

namespace Connectivity.Library.Common.Resources
{
	public class ResourceManagerUtil
	{
		private static readonly Dictionary<string, string> s_strings = new Dictionary<string, string>
		{
			{ "CopyCategoriesProgress", "Copying categories..." },
			{ "CopyFamilyProgress", "Copying family {0}..." },
		};

		public string GetString(string name)
		{
			return s_strings[name];
		}
	}
}
