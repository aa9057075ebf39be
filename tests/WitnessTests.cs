/*
 * Tests for the witness pieces, each driven by a temporary folder that plays the part of the
 * device's storage. ConnectionModeStep completes once its path delegate points at a folder that
 * holds files. WitnessDevice browses that folder, classifies files by type, and downloads them
 * with progress reports and cancelling. BackgroundActionExecuter is a process-wide singleton
 * queue, so its tests wait for every job they add, and the queue is empty again when they finish.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Helpers;
using StepByStepViewModel.Steps;
using StepByStepViewModel.Steps.Witness;
using Xry.PortableDevices;
using Xry8;
using Xunit;

namespace Xry.UI.Tests
{
    public class WitnessTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each instance, so tests never share or collide on device contents.
        /// </summary>
        readonly string _device = Path.Combine(Path.GetTempPath(), "witness-" + Guid.NewGuid());

        public WitnessTests()
        {
            Directory.CreateDirectory(_device);
        }

        public void Dispose()
        {
            // A recursive delete removes everything the test created, including downloaded copies.
            Directory.Delete(_device, true);
        }

        [Fact]
        public void TheConnectionModeStepCompletesOnceTheDeviceHoldsFiles()
        {
            var wizard = new Wizard();
            var step = new ConnectionModeStep(wizard.Root, () => _device, new DeviceProfile { OperatingSystem = "Android" });
            wizard.Start(step);
            Assert.Same(step, wizard.Root.CurrentStep);
            // The folder is still empty, so the step is not complete and shows no Next.
            Assert.False(step.ShowNext);

            File.WriteAllText(Path.Combine(_device, "photo.jpg"), "jpg");
            // A single file in the folder is enough for the step to report itself complete.
            Assert.True(step.IsCompleted());
            Assert.True(step.ShowNext);
            Assert.True(step.CompletedAnimation.IsComplete);
            Assert.Equal(_device, step.CachedDeviceName);

            wizard.Next();
            // Next on the only step finishes the wizard.
            Assert.Equal(StepsResult.Result.Complete, wizard.Navigation.Result.TheResult);
        }

        [Fact]
        public void TheConnectionModeStepTellsProfilesApartAndConnectsDisksAndMissingDevices()
        {
            File.WriteAllText(Path.Combine(_device, "notes.txt"), "text");
            var root = new Wizard().Root;
            // The path carries a "DISK" prefix and still completes. The iOS profile sets only the
            // iOS flag.
            var ios = new ConnectionModeStep(root, () => "DISK" + _device, new DeviceProfile { OperatingSystem = "iOS" });
            Assert.True(ios.IsCompleted());
            Assert.True(ios.IsDeviceIOS && !ios.IsDeviceAndroid && !ios.IsDeviceOther);

            // A folder that doesn't exist never completes, and a null profile counts as "other".
            var missing = new ConnectionModeStep(root, () => Path.Combine(_device, "gone"), null);
            Assert.False(missing.IsCompleted());
            Assert.True(missing.IsDeviceOther);

            // The completion animation switches to the transition-to-complete source.
            missing.SetComplete(true, true);
            Assert.True(missing.ShowNext);
            Assert.Equal(missing.CompletedAnimation.TransitionToCompleteAnimationSource, missing.CompletedAnimation.AnimationSource);
        }

        [Fact]
        public void TheDeviceIsBrowsedAndItsFilesDownloadedAsFileSelectionDoes()
        {
            var camera = Directory.CreateDirectory(Path.Combine(_device, "DCIM")).FullName;
            var video = Path.Combine(camera, "clip.mp4");
            // 200000 patterned bytes, enough for the download to report progress more than once.
            File.WriteAllBytes(video, Enumerable.Range(0, 200000).Select(x => (byte)x).ToArray());
            File.WriteAllText(Path.Combine(camera, "song.mp3"), "mp3");
            File.WriteAllText(Path.Combine(_device, "readme.txt"), "text");
            var target = Directory.CreateDirectory(Path.Combine(_device, "copy")).FullName;

            var device = WitnessDevice.Create(_device);
            device.Connect();
            Assert.Equal(Path.GetFileName(_device), device.FriendlyName);
            var root = device.GetContent();
            // Names are sorted ordinally before comparing, because the device's listing order is
            // not asserted.
            Assert.Equal(new[] { "DCIM", "copy", "readme.txt" }, root.Files.Select(x => x.Name).OrderBy(x => x, StringComparer.Ordinal));

            // The folder is fetched again through its id, which checks that folder ids round-trip.
            var folder = (PortableDeviceFolder)device.ParseFolderId(root.Files.OfType<PortableDeviceFolder>().Single(x => x.Name == "DCIM").Id);
            var files = folder.Files.OfType<PortableDeviceFile>().OrderBy(x => x.Name).ToList();
            // Content type follows the file extension, so .mp4 gives video and .mp3 gives audio.
            Assert.Equal(ContentType.Video, files[0].ContentType);
            Assert.Equal(ContentType.Audio, files[1].ContentType);
            Assert.Equal(200000UL, files[0].FileSize);
            // A file rebuilt from just its id and name is enough to download the same bytes.
            Assert.Equal(File.ReadAllBytes(video), device.DownloadFileToStream(new PortableDeviceFile(files[0].Id, files[0].Name)));

            var progress = new ConcurrentQueue<int>();
            // Returning true keeps the download going, and the last report is 100.
            device.DownloadFile(files[0], target, x => { progress.Enqueue(x); return true; });
            Assert.Equal(File.ReadAllBytes(video), File.ReadAllBytes(Path.Combine(target, "clip.mp4")));
            Assert.Equal(100, progress.Last());
            Assert.True(progress.Count > 1);

            // Returning false cancels the download, which leaves a shorter copy over the earlier
            // full one.
            device.DownloadFile(files[0], target, x => false);
            Assert.True(new FileInfo(Path.Combine(target, "clip.mp4")).Length < 200000);
            device.Disconnect();
        }

        [Fact]
        public void BackgroundJobsRunOneAtATimeInsertedAndPrioritizedFirst()
        {
            var executer = BackgroundActionExecuter.Instance;
            var started = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            var done = new ManualResetEventSlim();
            var ran = new ConcurrentQueue<string>();
            // The first job blocks on the gate, so every job added after it waits in the queue.
            executer.Add(() => { started.Set(); gate.Wait(); ran.Enqueue("running"); });
            started.Wait();

            executer.Add(() => ran.Enqueue("added"));
            // A job that throws must not stop the jobs after it.
            executer.Add(() => throw new InvalidOperationException());
            executer.Add(() => ran.Enqueue("after the throw"));
            executer.Insert("first.jpg", () => ran.Enqueue("first.jpg"));
            executer.Insert("second.jpg", () => ran.Enqueue("second.jpg"));
            executer.PrioritizeJob("first.jpg");
            executer.Add(done.Set);
            // Six jobs are waiting: added, throw, after the throw, first.jpg, second.jpg and done.
            // The running job is not counted.
            Assert.Equal(6, executer.Count);

            gate.Set();
            Assert.True(done.Wait(5000));
            // Inserted jobs run ahead of added ones, in the order first.jpg then second.jpg. The
            // throwing job and done enqueue nothing.
            Assert.Equal(new[] { "running", "first.jpg", "second.jpg", "added", "after the throw" }, ran);
            Assert.Equal(0, executer.Count);
        }

        [Fact]
        public async Task ClearingDropsTheWaitingJobsAndWaitsForTheRunningOne()
        {
            var executer = BackgroundActionExecuter.Instance;
            var started = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            bool finished = false, dropped = false;
            executer.Add(() => { started.Set(); gate.Wait(); finished = true; });
            started.Wait();
            executer.Add(() => dropped = true);

            // ClearAsync empties the queue at once, but its task stays pending while the blocked
            // job is still running.
            var clearing = executer.ClearAsync();
            Assert.Equal(0, executer.Count);
            Assert.False(clearing.IsCompleted);

            gate.Set();
            await clearing;
            Assert.True(finished);
            // The queued job was dropped before it could run.
            Assert.False(dropped);
        }
    }
}
