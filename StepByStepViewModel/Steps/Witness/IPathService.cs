/*
 * Handles PathModel items: queues or prioritises thumbnail jobs and gives a default thumbnail. It
 * checks whether an item can be previewed or selected, and it selects, checks for or removes an
 * item.
 */
using Shared.Interfaces;
using System.Windows.Media;

namespace StepByStepViewModel.Steps.Witness
{
    public interface IPathService
    {
        void AddThumbnailJob(PathModel item);
        void PrioritizeThumbnailJob(PathModel item);

        ImageSource DefaultThumbnail(PathModel item);

        bool CanPreview(PathModel item);

        bool CanSelect(PathModel item);

        bool Contains(PathModel item);

        void Select(PathModel item);

        void Remove(PathModel item);
    }
}
