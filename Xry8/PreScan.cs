/*
 * Describes a device prescan: the service reports progress through StateChanged and its flags, and
 * its model lists the apps and the files found, each file with a category and a date.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xry8
{
    public interface IPreScanService
    {
        event EventHandler StateChanged;
        bool IsActiveOrCompleted { get; }
        bool IsCompleted { get; }
        PreScanModel Model { get; }
    }

    public class PreScanModel
    {
        public enum PackageInstalled
        {
            None,
            Some,
            All
        }

        public enum FileCategory
        {
            Photo,
            Video,
            Audio,
            Document,
            WebData,
            Other
        }

        public class FoundFile
        {
            public FileCategory Category { get; set; }
            public DateTime Date { get; set; }
        }

        public List<string> Apps { get; set; }

        public List<FoundFile> Files { get; set; } = new List<FoundFile>();

        public static PackageInstalled IsPackageInstalled(string[] packages, HashSet<string> installed)
        {
            // Counts how many entries of packages are in installed: a null array or no hits gives
            // None, all hits give All, anything else gives Some. Example: {a, b} with only a
            // installed gives Some.
            var count = packages?.Count(installed.Contains) ?? 0;
            if (count == 0)
            {
                return PackageInstalled.None;
            }

            return count == packages.Length ? PackageInstalled.All : PackageInstalled.Some;
        }
    }
}
