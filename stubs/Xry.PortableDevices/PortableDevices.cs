// Stand-in for the Windows Portable Devices access of the extraction program: a device's storage is a
// folder on this machine. A PortableDiskDevice's id is "DISK" followed by the folder's path, a
// PortableDevice's id is the path. Folders and files carry their path as their id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xry.PortableDevices
{
    public enum ContentType
    {
        Picture,
        Video,
        Audio,
        Other
    }

    public abstract class PortableDeviceObject
    {
        protected PortableDeviceObject(string id, string name, DateTime modifiedDateTime, DateTime creationDateTime)
        {
            Id = id;
            Name = name;
            ModifiedDateTime = modifiedDateTime;
            CreationDateTime = creationDateTime;
        }

        public string Id { get; }
        public string Name { get; }
        public DateTime CreationDateTime { get; }
        public DateTime ModifiedDateTime { get; }
    }

    public class PortableDeviceFolder : PortableDeviceObject
    {
        public PortableDeviceFolder(string id, string name, DateTime modifiedDateTime, DateTime creationDateTime)
            : base(id, name, modifiedDateTime, creationDateTime)
        {
        }

        public List<PortableDeviceObject> Files { get; } = new List<PortableDeviceObject>();
    }

    public class PortableDeviceFile : PortableDeviceObject
    {
        private static readonly string[] PictureExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".heic", ".tif", ".tiff" };
        private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".avi", ".wmv", ".mkv", ".3gp", ".m4v" };
        private static readonly string[] AudioExtensions = { ".mp3", ".wav", ".m4a", ".aac", ".wma", ".ogg", ".flac", ".amr" };

        public PortableDeviceFile(string id, string name)
            : this(id, name, 0, DateTime.MinValue, DateTime.MinValue)
        {
        }

        public PortableDeviceFile(string id, string name, ulong fileSize, DateTime modifiedDateTime, DateTime creationDateTime)
            : base(id, name, modifiedDateTime, creationDateTime)
        {
            FileSize = fileSize;
            var extension = Path.GetExtension(name).ToLowerInvariant();
            ContentType = PictureExtensions.Contains(extension) ? ContentType.Picture
                : VideoExtensions.Contains(extension) ? ContentType.Video
                : AudioExtensions.Contains(extension) ? ContentType.Audio
                : ContentType.Other;
        }

        public ulong FileSize { get; }
        public ContentType ContentType { get; }
    }

    public interface IPortableDevice
    {
        string FriendlyName { get; }
        void Connect();
        void Disconnect();
        PortableDeviceFolder GetContent();
        PortableDeviceObject ParseFolderId(string id);
        byte[] DownloadFileToStream(PortableDeviceFile file);
        void DownloadFile(PortableDeviceFile file, string targetFolder, Func<int, bool> progress);
    }

    public class PortableDevice : IPortableDevice
    {
        private const int ChunkSize = 64 * 1024;
        private readonly string _path;
        private bool _connected;

        public PortableDevice(string deviceId)
        {
            _path = deviceId;
        }

        public string FriendlyName => new DirectoryInfo(_path).Name;

        public void Connect()
        {
            if (!Directory.Exists(_path))
            {
                throw new IOException("No device at " + _path);
            }
            _connected = true;
        }

        public void Disconnect()
        {
            _connected = false;
        }

        public PortableDeviceFolder GetContent()
        {
            return (PortableDeviceFolder)ParseFolderId(_path);
        }

        public PortableDeviceObject ParseFolderId(string id)
        {
            var directory = new DirectoryInfo(Accessible(id));
            var folder = (PortableDeviceFolder)ToObject(directory);
            foreach (var entry in directory.EnumerateFileSystemInfos())
            {
                folder.Files.Add(ToObject(entry));
            }
            return folder;
        }

        public byte[] DownloadFileToStream(PortableDeviceFile file)
        {
            return File.ReadAllBytes(Accessible(file.Id));
        }

        public void DownloadFile(PortableDeviceFile file, string targetFolder, Func<int, bool> progress)
        {
            using (var source = File.OpenRead(Accessible(file.Id)))
            using (var target = File.Create(Path.Combine(targetFolder, file.Name)))
            {
                var buffer = new byte[ChunkSize];
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    target.Write(buffer, 0, read);
                    if (!progress((int)(100 * source.Position / Math.Max(1, source.Length))))
                    {
                        return;
                    }
                }
            }
        }

        private string Accessible(string id)
        {
            if (!_connected)
            {
                throw new InvalidOperationException("The device is not connected");
            }
            return id;
        }

        private static PortableDeviceObject ToObject(FileSystemInfo entry)
        {
            if (entry is FileInfo file)
            {
                return new PortableDeviceFile(file.FullName, file.Name, (ulong)file.Length, file.LastWriteTime, file.CreationTime);
            }
            return new PortableDeviceFolder(entry.FullName, entry.Name, entry.LastWriteTime, entry.CreationTime);
        }
    }

    public class PortableDiskDevice : PortableDevice
    {
        public PortableDiskDevice(string deviceId)
            : base(deviceId.Substring("DISK".Length))
        {
        }
    }
}
