/*
 * App selection step for decoding, with the uninstalled-apps placeholder turned on and its own
 * info texts. Its items come from the loader, with a deleted SQL data entry put first when the
 * license flag is set.
 */
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using System.Collections.Generic;
using Xry8;
using Soltatec.Translation;

namespace StepByStepViewModel.Steps
{
	public class AppsDecodeSelectionStep : AppListSelectionStep
	{
		private static List<ItemModel> LoadItems(ISelectableItemLoader<ItemModel> loader,
			bool hasPhysicDecodeLicense)
		{
			var items = loader.GetItems();
			if (hasPhysicDecodeLicense)
			{
				// Index 0 puts this entry at the top; it is inserted into the list the loader
				// returned.
				items.Insert(0, new DeletedSqlDataItemModel());
			}

			return items;
		}

		public AppsDecodeSelectionStep(IStepMediator progress,
			ISelectableItemLoader<ItemModel> loader,
			bool hasPhysicDecodeLicense,
			IPreScanService preScanService)
			: base(progress, LoadItems(loader, hasPhysicDecodeLicense), true, preScanService,
				  LocalizedStrings.AppDecodeSelectionInfo,
				  LocalizedStrings.AppDecodeSelectionInfoWithPrescanning)
		{
		}
	}
}
