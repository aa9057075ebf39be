/*
 * Holds the All/Some/None choice for downgrading apps and owns two children in this order: the
 * info step, then the app selection step. Any choice but None shows the info step, and only Some
 * also shows the selection list. Both also require this step to be visible. Aborting from the info
 * step sets the choice to None, which hides both children.
 */
using StepByStepViewModel.StepSelections.Enums;
using Shared.Interfaces;
using StepByStepViewModel.Interfaces;

namespace StepByStepViewModel.Steps
{
	public class AppsDowngradeSetupStep : ChoiceStep<UserSelection>, IAbortable
	{
		AppsDowngradeSelectStep _downgradeSelection;
		AppsDowngradeInfoStep _infoStep;

		public AppsDowngradeSetupStep(
			IStepMediator progress,
			AppsDowngradeSelectStep step,
			UserSelection selection,
			bool visible)
			: base(progress)
		{
			IsStepVisible = visible;
			_downgradeSelection = step;
			_infoStep = new AppsDowngradeInfoStep(progress, this)
			{
				IsStepVisible = visible && (selection != UserSelection.None),
			};
			Children.Add(_infoStep);
			Children.Add(_downgradeSelection);
			// Setting the field skips the setter's NeedsAttention report during construction;
			// OnChoiceChanged below applies the visibilities by hand.
			_selection = selection;
			OnChoiceChanged(selection);
		}

		public IStep DowngradeSelectionStep { get { return _downgradeSelection; } }
		public IStep DowngradeInfo { get { return _infoStep; } }

		public void OnAborted()
		{
			// Going through the setter, not the field, makes OnChoiceChanged hide both children
			// and reports NeedsAttention to the mediator.
			Selection = UserSelection.None;
		}

		public override void OnChoiceChanged(UserSelection newValue)
		{
			_downgradeSelection.IsStepVisible = ((newValue == UserSelection.Some) && IsStepVisible);
			_infoStep.IsStepVisible = ((newValue != UserSelection.None) && IsStepVisible);
			_downgradeSelection.UserSelection = newValue;
		}
	}
}
