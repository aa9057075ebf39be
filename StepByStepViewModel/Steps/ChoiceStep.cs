/*
 * Base class for steps whose state is a single choice value. Setting Selection raises a change
 * notification and lets the subclass react through OnChoiceChanged. It then reports NeedsAttention
 * to the mediator, if one is set.
 */
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;

namespace StepByStepViewModel.Steps
{
	public abstract class ChoiceStep<TChoice> : Step
	{
		/// <summary>
		/// Protected so subclass constructors can set the first choice without any notification.
		/// </summary>
		protected TChoice _selection;

		public TChoice Selection
		{
			get { return _selection; }
			set
			{
				_selection = value;
				OnPropertyChanged(nameof(Selection));
				OnChoiceChanged(value);
				Mediator?.NotifyStatus(StepStatus.NeedsAttention, this);
			}
		}

		public abstract void OnChoiceChanged(TChoice newValue);

		protected IStepMediator Mediator { get; set; }

		public ChoiceStep(IStepMediator mediator)
		{
			Mediator = mediator;
		}
	}
}
