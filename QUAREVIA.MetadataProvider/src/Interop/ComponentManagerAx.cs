using System.Runtime.InteropServices;
using QUAREVIA.Framework.Core.Components;

namespace QUAREVIA.Framework.Interop.Components
{
	public static class ComponentManagerAx
	{
		/// <summary>
		/// Process-wide and settable, so it is null until something assigns it.
		/// </summary>
		public static ComponentManager ComponentManagerInstance { get; set; }
	}
}

namespace QUAREVIA.Framework.Core.Utility
{
	using System.Runtime.InteropServices;

	public static class RcwProxy
	{
		public static void Release(object comObject)
		{
			// Null and non-COM objects are ignored. Otherwise the runtime callable wrapper's
			// reference count drops by one per call.
			if (comObject != null && Marshal.IsComObject(comObject))
				Marshal.ReleaseComObject(comObject);
		}
	}
}
