/*
 * App selection step for downgrading, filled from the loader with the uninstalled-apps placeholder
 * turned off, so pre-scan shows only apps found installed.
 */
using Xry8;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using Soltatec.Translation;

namespace StepByStepViewModel.Steps
{
	public class AppsDowngradeSelectStep : AppListSelectionStep
	{
		public AppsDowngradeSelectStep(IStepMediator progress,
			ISelectableItemLoader<ItemModel> loader,
			IPreScanService preScanService)
			: base(progress, loader.GetItems(), false, preScanService,
				  LocalizedStrings.AppDowngradeSelectionInfo,
				  LocalizedStrings.AppDowngradeSelectionInfoWithPrescanning)
		{
		}
	}
}
