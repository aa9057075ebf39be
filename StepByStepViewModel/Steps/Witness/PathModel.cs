/*
 * Nodes of a browsable path tree. Each node keeps its parent, name, type, size and dates, and
 * derives a display size, date and full path from them. It hands preview and selection checks,
 * selection changes and thumbnail loading to a shared path service. The subclasses add nothing and
 * only tell node kinds apart by type.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Shared.Common;
using StepByStepViewModel;

namespace StepByStepViewModel.Steps.Witness
{
    public abstract class PathModel : PropertyNotifier
    {
        protected IPathService _pathService;
        private ImageSource _image;
        private bool _hasGroupHeader;

        protected PathModel(IPathService pathService, PathModel parent,
            string id, string name, string type, ulong sizeInBytes, DateTime createDateTime, DateTime modifiedDateTime)
        {
            _pathService = pathService;

            Parent = parent;
            Id = id;
            Name = name;
            Type = type;
            SizeInBytes = sizeInBytes;
            // Sizes round up to whole kilobytes with group separators: 0 bytes gives "", 1 byte "1
            // KB", 1536 bytes "2 KB" and 2,500,000 bytes "2,442 KB".
            Size = (sizeInBytes < 1) ? string.Empty : (Math.Max(1, Math.Ceiling((double)sizeInBytes / 1024))).ToString("#,0") + " KB";
            CreationDateTime = createDateTime;
            ModifiedDateTime = modifiedDateTime;
        }

        public PathModel Parent { get; private set; }
        public string Name { get; private set; }
        public string Id { get; private set; }
        public string Type { get; private set; }
        public ulong SizeInBytes { get; private set; }
        public string Size { get; private set; }
        public bool HasGroupHeader
        {
            get { return _hasGroupHeader; }
            // Notifies on every assignment, even when the value is unchanged.
            set { _hasGroupHeader = value; OnPropertyChanged("HasGroupHeader"); }
        }

        /// <summary>
        /// The service computes these on each read, so they are not cached and raise no change
        /// notification.
        /// </summary>
        public bool CanPreview { get { return _pathService.CanPreview(this); } }
        public bool CanSelect { get { return _pathService.CanSelect(this); } }

        public DateTime CreationDateTime { get; private set; }
        public DateTime ModifiedDateTime { get; private set; }
        public string Date
        {
            get
            {
                // A default DateTime has 0 ticks, so an unset date shows as empty; other dates use
                // the current culture's format.
                if (ModifiedDateTime.Ticks <= 0)
                    return string.Empty;

                return ModifiedDateTime.ToString();
            }
        }

        public string Path
        {
            get
            {
                var result = new System.Text.StringBuilder();

                // Walks up to the root, prepending a backslash and each name, so a root "C:" with
                // child "Users" gives "\C:\Users".
                for (var model = this; model != null; model = model.Parent)
                {
                    result.Insert(0, @"\" + model.Name);
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// The dot is always added, so an empty Type gives a name ending in ".".
        /// </summary>
        public string NameAndType { get { return Name + "." + Type; } }

        public ImageSource Image
        {
            get
            {
                // The first read stores the service's default thumbnail and queues a thumbnail
                // job. Later reads, while the image is still that default instance, move the job
                // up in priority. Assigning through the setter replaces the image and notifies.
                if (_image == null)
                {
                    _image = _pathService.DefaultThumbnail(this);
                    _pathService.AddThumbnailJob(this);
                }
                else if (_image == _pathService.DefaultThumbnail(this))
                {
                    _pathService.PrioritizeThumbnailJob(this);
                }

                return _image;
            }
            set { _image = value; OnPropertyChanged("Image"); }
        }

        public bool IsSelected
        {
            // Selection state lives in the path service, not in this node, so a change made there
            // shows here on the next read; the setter notifies even when the state is unchanged.
            get { return _pathService.Contains(this); }
            set
            {
                if (value)
                {
                    _pathService.Select(this);
                }
                else
                {
                    _pathService.Remove(this);
                }
                OnPropertyChanged("IsSelected");
            }
        }
    }

    /// <summary>
    /// Adds no members; like the other subclasses it only marks the node's kind by type.
    /// </summary>
    public class FolderPathModel : PathModel
    {
        public FolderPathModel(IPathService pathService, PathModel parent,
            string id, string name, string type, ulong size, DateTime createDateTime, DateTime modifiedDateTime)
            : base(pathService, parent, id, name, type, size, createDateTime, modifiedDateTime)
        {
        }
    }

    public class DrivePathModel : FolderPathModel
    {
        public DrivePathModel(IPathService pathService, PathModel parent,
            string id, string name, string type, ulong size, DateTime createDateTime, DateTime modifiedDateTime)
            : base(pathService, parent, id, name, type, size, createDateTime, modifiedDateTime)
        {
        }
    }

    public class FilePathModel : PathModel
    {
        public FilePathModel(IPathService pathService, PathModel parent,
            string id, string name, string type, ulong size, DateTime createDateTime, DateTime modifiedDateTime)
            : base(pathService, parent, id, name, type, size, createDateTime, modifiedDateTime)
        {
        }
    }

    public class PicturePathModel : FilePathModel
    {
        public PicturePathModel(IPathService pathService, PathModel parent,
            string id, string name, string type, ulong size, DateTime createDateTime, DateTime modifiedDateTime)
            : base(pathService, parent, id, name, type, size, createDateTime, modifiedDateTime)
        {
        }
    }

    public class VideoPathModel : FilePathModel
    {
        public VideoPathModel(IPathService pathService, PathModel parent,
            string id, string name, string type, ulong size, DateTime createDateTime, DateTime modifiedDateTime)
            : base(pathService, parent, id, name, type, size, createDateTime, modifiedDateTime)
        {
        }
    }

    public class AudioPathModel : FilePathModel
    {
        public AudioPathModel(IPathService pathService, PathModel parent,
            string id, string name, string type, ulong size, DateTime createDateTime, DateTime modifiedDateTime)
            : base(pathService, parent, id, name, type, size, createDateTime, modifiedDateTime)
        {
        }
    }
}
