/*
 * Fixed, always-visible information step whose name, title and text come from localized strings,
 * with the header reusing the name string. Its image is given as a WPF pack URI to a resource
 * inside a referenced assembly.
 */
using StepByStepViewModel.Models;
using Soltatec.Translation;

namespace StepByStepViewModel.Steps
{
	public class TrustThisComputerStep : Step
	{
		public InformationModel Model { get; set; }
		public string ImageSource { get; }

		public TrustThisComputerStep() : base()
		{
			Name = LocalizedStrings.Step_IosImportantMessage_Name;
			Title = LocalizedStrings.Step_IosImportantMessage_Title;
			IsStepVisible = true;
			Model = new InformationModel
			{
				InformationHeader = LocalizedStrings.Step_IosImportantMessage_Name,
				InformationContent = LocalizedStrings.Step_IosImportantMessage_Info,
			};
			ImageSource = "pack://application:,,,/Xry.UI;component/Resources/Images/phone_warn_190x348_01.png";
		}
	}
}
