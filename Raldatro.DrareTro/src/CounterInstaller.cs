/*
 * Registers the single-instance DrareTro.Base performance counter category with the counters that
 * PerformanceMonitors builds. RunInstaller(true) exposes it to installer tools, and uninstall
 * leaves the category in place.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Configuration.Install;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro
{
	[RunInstaller(true)]
	internal class CounterInstaller : PerformanceCounterInstaller
	{
		
		public CounterInstaller()
		{
			CategoryName = "DrareTro.Base";
			CategoryType = PerformanceCounterCategoryType.SingleInstance;

			CounterCreationDataCollection col = 
				PerformanceMonitors.BuildPerformanceCounterCollection();
            Counters.AddRange(col);

			UninstallAction = UninstallAction.NoAction;
		}
	}
}
