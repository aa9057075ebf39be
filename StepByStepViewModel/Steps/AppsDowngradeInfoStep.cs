/*
 * Information step shown before downgrade selection, with Next to complete it and an abort command
 * that declines the downgrade. Abort reports Aborted to the mediator and then calls the abortable
 * owner, which in AppsDowngradeSetupStep sets the choice back to None.
 */
using Shared.Commands;
using Shared.Interfaces;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using Soltatec.Translation;

namespace StepByStepViewModel.Steps
{
	public class AppsDowngradeInfoStep : Step, INavigationHost
	{
		IAbortable _abortable;

		public AppsDowngradeInfoStep(IStepMediator progress, IAbortable abortable)
		{
			StepMediator = progress;
			Name = LocalizedStrings.DowngradeInfoStepName;
			AbortCommand = new NamedCommand(LocalizedStrings.LabelDoNotDowngrade, obj =>
			{
				OnAbort();
			});
			_abortable = abortable;
			NextCommand = new NamedCommand(LocalizedStrings.Identification_Next, obj =>
			{
				StepMediator.NotifyStatus(StepStatus.Completed, this);
			});
			ShowNext = true;
		}

		public void OnAbort()
		{
			// The mediator is told of the abort before the owner changes its choice.
			StepMediator.NotifyStatus(StepStatus.Aborted, this);
			_abortable.OnAborted();
		}

		public NamedCommand NextCommand { get; set; }
		public NamedCommand BackCommand { get; set; }
		public NamedCommand AbortCommand { get; set; }

		/// <summary>
		/// Plain property with no change notification; it is set only in the constructor.
		/// </summary>
		public bool ShowNext { get; set; }

		public IStepMediator StepMediator { get; }
	}
}
