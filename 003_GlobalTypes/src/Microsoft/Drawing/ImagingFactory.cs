using System;
using System.Runtime.InteropServices;
using GlobalTypes;

namespace Microsoft.Drawing
{
	/// <summary>
	/// Factory for the Microsoft Imaging Component
	/// </summary>
	public static class ImagingFactory
	{
        private static IImagingFactory factory;

		/// <summary>
		/// Get the CLSID of the Microsoft Imaging Component and instantiate the factory
		/// </summary>
		public static IImagingFactory GetImaging()
		{
            // Created on first use and cached; the check is not locked, so two threads calling at
            // once can each create an instance.
            if(factory == null)
                factory = (IImagingFactory)Activator.CreateInstance(
						Type.GetTypeFromCLSID(new Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E")));

			return factory;
		}        
	}
}
