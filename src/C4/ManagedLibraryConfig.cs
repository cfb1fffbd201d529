/*
 * Wraps a caller-supplied native CLibraryConfig pointer. Config XML is loaded into it as a BSTR,
 * and Clear empties it through Module1.
 */
using System;
using System.Runtime.InteropServices;

namespace C4
{
	public class ManagedLibraryConfig
	{
		private unsafe CLibraryConfig* m_pLibraryConfig;

		//default constructor not allowed

		public unsafe ManagedLibraryConfig(CLibraryConfig* pLibraryConfig)
		{
			m_pLibraryConfig = pLibraryConfig;
		}

		public unsafe void ReadFromXml(string strLibConfigXml)
		{
			IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(strLibConfigXml);
			char* pXml = (char*)bstr.ToPointer();
			int hr = Module1.ReadLibraryConfigXml(m_pLibraryConfig, pXml);
			// Freed before the result check, so a failing read does not keep the BSTR. A negative
			// HRESULT means failure.
			System.Runtime.InteropServices.Marshal.FreeBSTR(bstr);
			if (hr < 0)
			{
				throw new Exception("Failed to read from config xml");
			}
		}

		public unsafe void Clear()
		{
			Module1.ClearLibraryConfig(m_pLibraryConfig);
		}

	}
}
