/*
 * Holds the All/Some/None choice for decoding apps and owns the decode selection step as its only
 * child. Each choice change shows the child only for Some while this step is itself visible, and
 * passes the choice on so GetSelectedAppNames can use it.
 */
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.StepSelections.Enums;

namespace StepByStepViewModel.Steps
{
	public class AppsDecodeSetupStep : ChoiceStep<UserSelection>
	{
		AppsDecodeSelectionStep _child;
		string _noteInfo;
		bool _hasNote;

		public string NoteInfo
		{
			get { return _noteInfo; }
			set
			{
				_noteInfo = value;
				OnPropertyChanged(nameof(NoteInfo));
			}
		}

		public bool HasNote { get { return _hasNote; } set { _hasNote = value; OnPropertyChanged(nameof(HasNote)); } }

		public AppsDecodeSetupStep(IStepMediator progress, AppsDecodeSelectionStep step, UserSelection selection, bool isStepVisible)
			: base(progress)
		{
			IsStepVisible = isStepVisible;
			_child = step;
			Children.Add(_child);
			// Setting the field skips the Selection setter's notifications during construction, so
			// the next line applies the choice to the child directly.
			_selection = selection;
			OnChoiceChanged(_selection);
		}

		public override void OnChoiceChanged(UserSelection newValue)
		{
			_child.IsStepVisible = ((newValue == UserSelection.Some) && IsStepVisible);
			_child.UserSelection = newValue;
		}
	}
}
