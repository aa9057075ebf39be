/*
 * Generic step that lists every item from a loader for multi-selection. Items are loaded once in
 * the constructor into an observable collection, which the multiple-choice view model uses
 * directly as its selectable items.
 */
using StepByStepViewModel.Controls;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using System.Collections.ObjectModel;

namespace StepByStepViewModel.Steps
{
	public class ListSelectionStep<TSelectableItem> : Step
		where TSelectableItem : ISelectable
	{
		public ListSelectionStep(IStepMediator progress, ISelectableItemLoader<TSelectableItem> loader)
		{
			Items = new ObservableCollection<TSelectableItem>(loader.GetItems());
			Multi = new MultipleChoiceListViewModel<TSelectableItem>()
			{
				SelectableItems = Items,
				IsMultiSelect = true,
				IsSingleSelect = false
			};
		}

		/// <summary>
		/// Assigning a new collection here does not update Multi, which keeps the collection set in
		/// the constructor.
		/// </summary>
		public ObservableCollection<TSelectableItem> Items { get; set; }
		public MultipleChoiceListViewModel<TSelectableItem> Multi { get; }
		public string SetupInfo { get; set; }
	}
}
