/*
 * A bindable pair of header and content text; each setter raises a change notification even when
 * the value has not changed.
 */
using Shared.Common;

namespace StepByStepViewModel.Steps
{
	public class InformationModel : PropertyNotifier
	{
		string _informationHeader;
		string _informationContent;
		
		public string InformationHeader
		{
			get { return _informationHeader; }
			set
			{
				_informationHeader = value;
				OnPropertyChanged(nameof(InformationHeader));
			}
		}
		public string InformationContent
		{
			get { return _informationContent; }
			set
			{
				_informationContent = value;
				OnPropertyChanged(nameof(InformationContent));
			}
		}
	}
}
