/*
 * Contracts for items that can be toggled as selected, and for loaders that return lists of such
 * items.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace StepByStepViewModel.Interfaces
{
    public interface ISelectable
    {
        bool Selected { get; set; }
        ICommand SelectedCommand { get; set; }
    }

    public interface ISelectableItemLoader<TSelectableItem>
        where TSelectableItem : ISelectable
    {
        List<TSelectableItem> GetItems();
    }
}
