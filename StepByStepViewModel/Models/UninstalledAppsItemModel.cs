/*
 * Item model with the fixed name "Uninstalled apps" and no packages or icon.
 */
namespace StepByStepViewModel.Models
{
    public class UninstalledAppsItemModel : ItemModel
    {
        public UninstalledAppsItemModel() : base("Uninstalled apps", null, null)
        {
        }
    }
}
