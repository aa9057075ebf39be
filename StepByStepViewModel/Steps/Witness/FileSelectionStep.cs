/*
 * Drives a wizard step that lets the user browse the folder tree of a portable device, pick files,
 * preview pictures, video and audio, and copy the chosen files into a temp folder. Loaded
 * reconnects when the target's connect time has changed, builds the root model and lists the
 * current folder through SetCurrentFolderAsync, which fills Items with fresh drive, folder and
 * typed file models. SelectedItems keeps the selection across folders, matched by Id, and is
 * grouped by parent for display. Each device operation opens and closes its own connection;
 * thumbnail and copy work is queued on the shared BackgroundActionExecuter, which is cleared
 * before navigation, preview and copy. A successful copy notifies the mediator that the step is
 * Completed and keeps Unloaded from wiping the copied files.
 */
using Xry.PortableDevices;
using Shared.Commands;
using Shared.Helpers;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using StepByStepViewModel.Steps.Connection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace StepByStepViewModel.Steps.Witness
{
    public class FileSelectionStep : Step, Shared.Interfaces.INavigationHost, IPathService
    {
        /// <summary>
        /// Set true by Loaded and cleared only after a successful copy, so Unloaded then leaves the
        /// copied files in the temp folder instead of deleting them.
        /// </summary>
        private bool _canResetTempFolder;
        private IStepMediator _stepMediator;
        private ITargetProvider _targetProvider;
        /// <summary>
        /// Connect time of the target seen at the last Loaded; a different value on a later Loaded
        /// forces a reconnect, a reset to the root folder and an empty selection.
        /// </summary>
        private DateTime _connectedDateTime;
        /// <summary>
        /// Evaluated every time a connection is opened, so each operation uses whatever id the
        /// delegate returns at that moment.
        /// </summary>
        private Func<string> _portableDeviceId;
        /// <summary>
        /// Root folder model built by ConnectDevice; it has no parent, which is what disables
        /// GoToParentCommand at the top of the tree.
        /// </summary>
        private PathModel _rootItem;

        /// <summary>
        /// True only when the last root listing had at least one entry; a null device id leaves the
        /// previous value untouched.
        /// </summary>
        public bool IsDeviceReady { get; private set; } = false;

        public bool ShowNext { get; set; }
        public NamedCommand NextCommand { get; set; }
        public NamedCommand BackCommand { get; set; }
        public NamedCommand AbortCommand { get; set; }

        #region Public

        public FileSelectionStep(IStepMediator stepMediator, ITargetProvider targetProvider, Func<string> portableDeviceId)
        {
            _stepMediator = stepMediator;
            _targetProvider = targetProvider;
            _portableDeviceId = portableDeviceId;

            Name = Soltatec.Translation.LocalizedStrings.Step_WitnessFileSelection_Name;
            IsUserEditable = true;
            IsStepVisible = true;
            ShowNext = true;

            GoToParentCommand = new RelayCommand(x => GoToParentExecute(), x => GoToParentCanExecute());

            ItemCommand = new RelayCommand(x => ItemExecute(x as PathModel));

            ClearAllCommand = new RelayCommand(x => ClearAllExecute());

            GotoCommand = new RelayCommand(x => GotoExecute(x as PathModel));

            TabAllCommand = new RelayCommand(x => ShowFileSelectionView());
            // The Selected tab can only be opened while at least one file is selected.
            TabSelectedCommand = new RelayCommand(x => ShowSelectedFilesView(), x => SelectedItems.Count > 0);
            PreviewCommand = new RelayCommand(x => PreviewExecute(x as PathModel));

            ClosePreviewCommand = new RelayCommand(x => ClosePreviewExecute());

            PreviewLeftCommand = new RelayCommand(x => PreviewLeftExecute(), x => CanPreviewLeftExecute());
            PreviewRightCommand = new RelayCommand(x => PreviewRightExecute(), x => CanPreviewRightExecute());
            // Next starts the copy and is only enabled in the browsing view (not during preview or
            // copy) with a non-empty selection.
            NextCommand = new NamedCommand(Soltatec.Translation.LocalizedStrings.Identification_Next, x => CopyFilesExecute(), x => IsSelectionView && SelectedItems.Count > 0);
            ToggleMuteCommand = new RelayCommand(x => IsMuted = !IsMuted);

            AbortCommand = null;
        }

        /// <summary>
        /// Runs as async void, so callers are not awaited. The temp folder is emptied first so
        /// files from an earlier preview or copy are gone; reconnecting only happens on the first
        /// load (CurrentFolder null) or when the target was reconnected since the previous load.
        /// </summary>
        public async void Loaded()
        {
            // Prepare tmp folder
            _canResetTempFolder = true;
            ResetFileSelectionDataFolder();

            // Make sure device and selected items are up to date
            if (CurrentFolder == null || _connectedDateTime != _targetProvider.GetTarget().ConnectDateTime)
            {
                // Stored before connecting so a later Loaded with the same connect time skips the
                // reconnect even if listing the root fails here.
                _connectedDateTime = _targetProvider.GetTarget().ConnectDateTime;

                // Connect
                ConnectDevice(_portableDeviceId());

                // Set to the only existing folder
                CurrentFolder = _rootItem;

                // Clear selection
                SelectedItems.Clear();
            }

            // Update

            ShowFileSelectionView();
            // ShowFileSelectionView runs first to reset the tab and preview flags; the listing
            // itself is then rebuilt, which first clears the old Items.
            await SetCurrentFolderAsync(CurrentFolder);
        }

        /// <summary>
        /// Waits for any running preview download to stop before the temp folder is deleted, since
        /// a media preview writes its file into that folder.
        /// </summary>
        public async void Unloaded()
        {
            await ClosePreviewAsync();

            // Skipped after a successful copy so the copied files stay in place; the delete runs
            // on the thread pool.
            if (_canResetTempFolder)
                await Task.Run(() => ResetFileSelectionDataFolder());
        }

        #endregion

        #region Pages

        /// <summary>
        /// Listing of CurrentFolder only; its models are recreated on each navigation, so identity
        /// across listings is by Id, not by reference.
        /// </summary>
        public ObservableCollection<PathModel> Items { get; } = new ObservableCollection<PathModel>();
        /// <summary>
        /// Selection spanning any number of folders; entries are kept in parent order so group
        /// headers can be computed from neighbours.
        /// </summary>
        public ObservableCollection<PathModel> SelectedItems { get; } = new ObservableCollection<PathModel>();

        #endregion

        #region Navigate Commands

        public Shared.Commands.RelayCommand GoToParentCommand { get; private set; }
        private async void GoToParentExecute()
        {
            // Navigating to a null parent clears Items and leaves the listing empty, because
            // SetCurrentFolderAsync returns early on a missing Id.
            await SetCurrentFolderAsync(_currentFolder.Parent);
        }
        private bool GoToParentCanExecute()
        {
            return _currentFolder?.Parent != null;
        }

        public Shared.Commands.RelayCommand ItemCommand { get; private set; }
        /// <summary>
        /// Folders navigate; files only flip their IsSelected flag and SelectedItems is not touched
        /// here. Other model types are ignored.
        /// </summary>
        private async void ItemExecute(PathModel item)
        {
            if (item is FolderPathModel)
            {
                await SetCurrentFolderAsync(item);
            }
            else if (item is FilePathModel file)
            {
                file.IsSelected = !file.IsSelected;
            }
        }
        #endregion

        #region File Commands

        public Shared.Commands.RelayCommand ClearAllCommand { get; private set; }
        private void ClearAllExecute()
        {
            // Iterates a snapshot copy so SelectedItems can change while the flags are being
            // cleared without breaking the loop.
            SelectedItems.ToList().ForEach(x => x.IsSelected = false);
        }

        public Shared.Commands.RelayCommand GotoCommand { get; private set; }
        /// <summary>
        /// Used from the selected-files list: a folder is opened directly, a file opens its parent
        /// folder, and in both cases the view switches back to the All tab.
        /// </summary>
        private async void GotoExecute(PathModel item)
        {
            if (item is FolderPathModel)
            {
                await SetCurrentFolderAsync(item);
            }
            else if (item is FilePathModel file)
            {
                await SetCurrentFolderAsync(file.Parent);
            }
            ShowFileSelectionView();
        }

        #endregion

        #region Tabs

        public Shared.Commands.RelayCommand TabAllCommand { get; private set; }
        public Shared.Commands.RelayCommand TabSelectedCommand { get; private set; }

        private PathModel _currentFolder;
        /// <summary>
        /// The setter only raises the change notification; loading the folder contents is done by
        /// SetCurrentFolderAsync.
        /// </summary>
        public PathModel CurrentFolder
        {
            get
            {
                return _currentFolder;
            }
            set
            {
                _currentFolder = value;
                OnPropertyChanged("CurrentFolder");
            }
        }

        private bool _isTabAll;
        public bool IsTabAll
        {
            get
            {
                return _isTabAll;
            }
            set
            {
                _isTabAll = value;
                OnPropertyChanged("IsTabAll");
            }
        }

        private bool _isTabSelected;
        public bool IsTabSelected
        {
            get
            {
                return _isTabSelected;
            }
            set
            {
                _isTabSelected = value;
                OnPropertyChanged("IsTabSelected");
            }
        }

        private bool _isSelectionView;
        public bool IsSelectionView
        {
            get
            {
                return _isSelectionView;
            }
            set
            {
                _isSelectionView = value;
                OnPropertyChanged("IsSelectionView");
            }
        }

        private bool _isCopyView;
        public bool IsCopyView
        {
            get
            {
                return _isCopyView;
            }
            set
            {
                _isCopyView = value;
                OnPropertyChanged("IsCopyView");
            }
        }

        private string _copyStatusText;
        public string CopyStatusText
        {
            get
            {
                return _copyStatusText;
            }
            set
            {
                _copyStatusText = value;
                OnPropertyChanged("CopyStatusText");
            }
        }

        private string _copyStatusFileText;
        public string CopyStatusFileText
        {
            get
            {
                return _copyStatusFileText;
            }
            set
            {
                _copyStatusFileText = value;
                OnPropertyChanged("CopyStatusFileText");
            }
        }
        private double _copyStatusPercentage;
        public double CopyStatusPercentage
        {
            get
            {
                return _copyStatusPercentage;
            }
            set
            {
                _copyStatusPercentage = value;
                OnPropertyChanged("CopyStatusPercentage");
            }
        }

        private double _copyStatusFilePercentage;
        public double CopyStatusFilePercentage
        {
            get
            {
                return _copyStatusFilePercentage;
            }
            set
            {
                _copyStatusFilePercentage = value;
                OnPropertyChanged("CopyStatusFilePercentage");
            }
        }

        /// <summary>
        /// False while a folder is being reloaded and afterwards true only if the listing contains
        /// at least one file model.
        /// </summary>
        private bool _hasItemsToSelect;
        public bool HasItemsToSelect
        {
            get
            {
                return _hasItemsToSelect;
            }
            set
            {
                _hasItemsToSelect = value;
                OnPropertyChanged("HasItemsToSelect");
            }
        }

        /// <summary>
        /// The getter returns false for a listing without files, because All over an empty set
        /// would return true. Example: a folder holding only subfolders reports false. The setter
        /// changes only the file models in the current listing, not selections in other folders.
        /// </summary>
        public bool AreAllFilesSelected
        {
            get
            {
                if (Items.Any(x => x is FilePathModel))
                {
                    return Items.OfType<FilePathModel>().All(x => x.IsSelected);
                }
                return false;
            }
            set
            {
                Items.OfType<FilePathModel>().ToList().ForEach(x => x.IsSelected = value);
                OnPropertyChanged("AreAllFilesSelected");
            }
        }

        #endregion

        #region Preview

        private bool _isPreviewing;
        public bool IsPreviewing
        {
            get
            {
                return _isPreviewing;
            }
            private set
            {
                _isPreviewing = value;
                OnPropertyChanged("IsPreviewing");
            }
        }

        private bool _isPicturePreview;
        public bool IsPicturePreview
        {
            get
            {
                return _isPicturePreview;
            }
            private set
            {
                _isPicturePreview = value;
                OnPropertyChanged("IsPicturePreview");
            }
        }

        private bool _isMediaPreview;
        public bool IsMediaPreview
        {
            get
            {
                return _isMediaPreview;
            }
            private set
            {
                _isMediaPreview = value;
                OnPropertyChanged("IsMediaPreview");
            }
        }

        private bool _isMediaOrPicturePreview;
        public bool IsMediaOrPicturePreview
        {
            get
            {
                return _isMediaOrPicturePreview;
            }
            private set
            {
                _isMediaOrPicturePreview = value;
                OnPropertyChanged("IsMediaOrPicturePreview");
            }
        }

        private bool _isAudioPreview;
        public bool IsAudioPreview
        {
            get
            {
                return _isAudioPreview;
            }
            private set
            {
                _isAudioPreview = value;
                OnPropertyChanged("IsAudioPreview");
            }
        }

        private PathModel _currentPreviewItem;
        public PathModel CurrentPreviewItem
        {
            get
            {
                return _currentPreviewItem;
            }
            private set
            {
                _currentPreviewItem = value;
                OnPropertyChanged("CurrentPreviewItem");
            }
        }

        /// <summary>
        /// Previews start muted.
        /// </summary>
        private bool _isMuted = true;
        public bool IsMuted
        {
            get
            {
                return _isMuted;
            }
            private set
            {
                _isMuted = value;
                OnPropertyChanged("IsMuted");
            }
        }

        private bool _hasMute;
        public bool HasMute
        {
            get
            {
                return _hasMute;
            }
            private set
            {
                _hasMute = value;
                OnPropertyChanged("HasMute");
            }
        }

        private string _previewProgress;
        public string PreviewProgress
        {
            get
            {
                return _previewProgress;
            }
            private set
            {
                _previewProgress = value;
                OnPropertyChanged("PreviewProgress");
            }
        }

        /// <summary>
        /// Snapshot of the previewable items taken when a preview is opened; left and right step
        /// through this list, finding the current item by Id.
        /// </summary>
        private List<PathModel> _previewList;
        /// <summary>
        /// True while Preview runs; ClosePreviewAsync polls it to know when the download has
        /// stopped.
        /// </summary>
        private bool _previewBusy = false;
        /// <summary>
        /// Set to request cancellation or to mark a failed preview; CanDownloadPreview reads it to
        /// abort the download, and Preview resets it when it finishes.
        /// </summary>
        private bool _previewCancel = false;

        private Uri _previewSource;
        public Uri PreviewSource
        {
            get
            {
                return _previewSource;
            }
            private set
            {
                _previewSource = value;
                OnPropertyChanged("PreviewSource");
            }
        }

        private ImageSource _previewImageSource;
        public ImageSource PreviewImageSource
        {
            get
            {
                return _previewImageSource;
            }
            private set
            {
                _previewImageSource = value;
                OnPropertyChanged("PreviewImageSource");
            }
        }

        public Shared.Commands.RelayCommand PreviewCommand { get; private set; }
        public Shared.Commands.RelayCommand ClosePreviewCommand { get; private set; }
        public Shared.Commands.RelayCommand PreviewLeftCommand { get; private set; }
        public Shared.Commands.RelayCommand PreviewRightCommand { get; private set; }
        public Shared.Commands.RelayCommand ToggleMuteCommand { get; private set; }


        /// <summary>
        /// The index is clamped at 0, so on the first item the same item is previewed again; an
        /// item no longer in the list does nothing.
        /// </summary>
        private async void PreviewLeftExecute()
        {
            var current = _previewList.FirstOrDefault(x => x.Id == CurrentPreviewItem.Id);
            if (current != null)
            {
                var index = Math.Max(0, _previewList.IndexOf(current) - 1);
                await Preview(_previewList[index]);
            }
        }

        /// <summary>
        /// Clamped at the last index, so on the last item the same item is previewed again.
        /// </summary>
        private async void PreviewRightExecute()
        {
            var current = _previewList.FirstOrDefault(x => x.Id == CurrentPreviewItem.Id);
            if (current != null)
            {
                var index = Math.Min(_previewList.Count - 1, _previewList.IndexOf(current) + 1);
                await Preview(_previewList[index]);
            }
        }

        /// <summary>
        /// Enabled only when a preview is open and its item has a predecessor in the snapshot list.
        /// </summary>
        private bool CanPreviewLeftExecute()
        {
            if (CurrentPreviewItem == null)
                return false;

            PathModel current = _previewList.FirstOrDefault(x => x.Id == CurrentPreviewItem.Id);
            return (current != null && _previewList.IndexOf(current) > 0);
        }

        private bool CanPreviewRightExecute()
        {
            if (CurrentPreviewItem == null)
                return false;

            PathModel current = _previewList.FirstOrDefault(x => x.Id == CurrentPreviewItem.Id);
            return (current != null && _previewList.IndexOf(current) < _previewList.Count - 1);
        }

        /// <summary>
        /// The list to step through comes from the current listing on the All tab and from the
        /// selection otherwise, filtered to the three previewable model types.
        /// </summary>
        private async void PreviewExecute(PathModel item)
        {
            if (IsTabAll)
            {
                _previewList = Items.Where(x => (x is PicturePathModel || x is VideoPathModel || x is AudioPathModel)).ToList();
            }
            else
            {
                _previewList = SelectedItems.Where(x => (x is PicturePathModel || x is VideoPathModel || x is AudioPathModel)).ToList();
            }

            // While previewing, Back closes the preview instead of leaving the step.
            BackCommand = new NamedCommand(string.Empty, x => { ClosePreviewExecute(); });

            await Preview(item);
        }

        /// <summary>
        /// Also leaves copy view; every preview flag and source is cleared so the next preview
        /// starts from a blank state.
        /// </summary>
        private void ClearPreview()
        {
            IsCopyView = false;
            CurrentPreviewItem = null;
            IsPreviewing = false;
            IsPicturePreview = false;
            IsMediaPreview = false;
            IsAudioPreview = false;
            IsMediaOrPicturePreview = false;
            PreviewSource = null;
            PreviewImageSource = null;
            PreviewProgress = null;

            HasMute = false;
        }

        /// <summary>
        /// Pictures are downloaded into memory and decoded on a worker thread; video and audio are
        /// downloaded into the temp folder and shown from a file URI. Queued background jobs are
        /// dropped before the download starts. On failure or cancellation nothing is shown but
        /// IsPreviewing stays true.
        /// </summary>
        private async Task Preview(PathModel item)
        {
            _previewBusy = true;
            _previewCancel = false;

            ClearPreview();

            CurrentPreviewItem = item;

            IsSelectionView = false;
            IsPreviewing = true;

            await BackgroundActionExecuter.Instance.ClearAsync();

            if (item is PicturePathModel)
            {
                ImageSource preview = null;
                byte[] byteArray = null;
                await Task.Run(() =>
                {
                    try
                    {
                        // A fresh connection per preview, closed in the finally block even when
                        // the download throws.
                        IPortableDevice portableDevice = WitnessDevice.Create(_portableDeviceId());
                        portableDevice.Connect();
                        try
                        {
                            PortableDeviceFile file = new PortableDeviceFile(item.Id, item.NameAndType, item.SizeInBytes, item.ModifiedDateTime, item.CreationDateTime);
                            byteArray = portableDevice.DownloadFileToStream(file);
                        }
                        finally
                        {
                            portableDevice.Disconnect();
                        }
                    }
                    catch
                    {
                        _previewCancel = true;
                    }

                    // Decoding also runs on the worker thread; the result is only published after
                    // the await.
                    if (!_previewCancel)
                    {
                        preview = ImageHelper.GetImage(byteArray, 0);
                    }
                });

                // A decode that yields null leaves the picture flags false, so no preview content
                // is shown.
                if (!_previewCancel && preview != null)
                {
                    PreviewImageSource = preview;
                    IsPicturePreview = true;
                    IsMediaPreview = false;
                    IsMediaOrPicturePreview = true;
                }
            }
            else
            {
                // Set before the download so the mute control is available for video and audio.
                HasMute = true;

                string tmpFolder = GetFileSelectionDataFolder();
                await Task.Run(() =>
                {
                    try
                    {
                        // The device-supplied file name must not lead out of the temp folder.
                        // Example: a name of "..\a.mp3" resolves to the temp folder's parent, so
                        // the preview is cancelled and nothing is downloaded.
                        if (!IsPathInsideFolder(tmpFolder, Path.Combine(tmpFolder, item.NameAndType)))
                        {
                            _previewCancel = true;
                            return;
                        }

                        // Recreated here because the folder may have been deleted since Loaded.
                        CreateFileSelectionDataFolder();
                        IPortableDevice portableDevice = WitnessDevice.Create(_portableDeviceId());
                        portableDevice.Connect();
                        try
                        {
                            PortableDeviceFile file = new PortableDeviceFile(item.Id, item.NameAndType, item.SizeInBytes, item.ModifiedDateTime, item.CreationDateTime);
                            // The callback is polled with progress during the download and can
                            // stop it by returning false.
                            portableDevice.DownloadFile(file, tmpFolder, CanDownloadPreview);
                        }
                        finally
                        {
                            portableDevice.Disconnect();
                        }
                    }
                    catch
                    {
                        _previewCancel = true;
                    }
                });

                if (!_previewCancel)
                {
                    // The file was saved under its device name directly in the temp folder, so the
                    // URI points there.
                    PreviewSource = new Uri(Path.Combine(tmpFolder, item.NameAndType));
                    IsPicturePreview = false;
                    IsMediaPreview = true;
                    IsMediaOrPicturePreview = true;
                    IsAudioPreview = item is AudioPathModel;
                }
            }

            // Clearing both flags lets a waiting ClosePreviewAsync leave its polling loop and lets
            // the next preview start clean.
            _previewCancel = false;
            _previewBusy = false;
        }

        /// <summary>
        /// Returns false once cancellation is requested, which stops the download. Progress text is
        /// only shown for files over 5,000,000 bytes; for example a 12,000,000 byte video at 40
        /// shows "40%".
        /// </summary>
        private bool CanDownloadPreview(int progress)
        {
            if (_previewCancel)
                return false;

            // Only notify status if file is large enough
            if (CurrentPreviewItem?.SizeInBytes > 5000000)
            {
                PreviewProgress = progress.ToString() + "%";
            }
            return true;
        }

        private async void ClosePreviewExecute()
        {
            await ClosePreviewAsync();
        }

        /// <summary>
        /// If a cancellation is already pending, nothing happens. Otherwise it requests
        /// cancellation and checks every 500 ms until Preview has finished, showing a wait text
        /// meanwhile, then returns to the browsing view. With no preview running the loop is
        /// skipped and the view resets at once.
        /// </summary>
        private async Task ClosePreviewAsync()
        {
            if (!_previewCancel)
            {
                while (_previewBusy)
                {
                    _previewCancel = true;
                    PreviewProgress = Soltatec.Translation.LocalizedStrings.Step_PleaseWait;
                    await Task.Delay(500);
                }

                ResetToSelectionMode();
            }
        }
        #endregion

        #region Copy

        /// <summary>
        /// Switches to copy view and replaces Back so it returns to browsing and drops the
        /// remaining queued copy jobs. Leaving copy view also stops a running download, because
        /// CanDownloadCopy returns IsCopyView.
        /// </summary>
        private void CopyFilesExecute()
        {
            ClearPreview();

            IsCopyView = true;

            IsSelectionView = false;

            BackCommand = new NamedCommand(string.Empty,
                                           async x =>
                                           {
                                               ResetToSelectionMode();
                                               await BackgroundActionExecuter.Instance.ClearAsync();
                                           });

            // Runs only if no item failed: back to browsing, keep the temp folder for Unloaded,
            // then report the step as Completed.
            CopySelectedFilesToTmpFolderAsync(() =>
            {
                ResetToSelectionMode();
                _canResetTempFolder = false;
                _stepMediator.NotifyStatus(StepStatus.Completed, this);
            });
        }

        /// <summary>
        /// The creation time falls back to the modified time when it cannot be set; last access
        /// time is set to the modified time as well.
        /// </summary>
        private static void SetFileTimes(string path, DateTime creation, DateTime modified)
        {
            try
            {
                // Will throw ArgumentOutOfRangeException if the creation date is before 1/1/1601
                System.IO.File.SetCreationTime(path, creation);
            }
            catch (ArgumentOutOfRangeException)
            {
                System.IO.File.SetCreationTime(path, modified);
            }

            System.IO.File.SetLastWriteTime(path, modified);
            System.IO.File.SetLastAccessTime(path, modified);
        }

        /// <summary>
        /// Empties the queue and the temp folder, then queues one download job per selected item
        /// followed by a final job that reports the result. Progress is derived from the queue
        /// length: with 4 selected and a Count of 3 when a job starts, the bar shows 100*(4-3)/4 =
        /// 25 and the text "2 / 4".
        /// </summary>
        private async void CopySelectedFilesToTmpFolderAsync(Action completed)
        {
            CopyStatusText = string.Empty;
            CopyStatusFileText = string.Empty;
            CopyStatusPercentage = 0;
            CopyStatusFilePercentage = 0;

            await BackgroundActionExecuter.Instance.ClearAsync();

            ResetFileSelectionDataFolder();

            bool copyFailed = false;
            // Works on a snapshot, so later changes to the selection do not change the set of
            // queued jobs.
            foreach (var item in SelectedItems.ToList())
            {
                BackgroundActionExecuter.Instance.Add(() =>
                {
                    try
                    {
                        // The file name is rebuilt from Name and Type, and the target folder
                        // mirrors the item's device folder under the temp folder.
                        string name = item.Name + "." + item.Type;
                        string folder = GetFullItemPath(item);

                        // Items whose target would lie outside the temp folder are skipped without
                        // marking the copy as failed.
                        if (!IsPathInsideFolder(GetFileSelectionDataFolder(), $"{folder}\\{name}"))
                        {
                            return;
                        }

                        CopyStatusFilePercentage = 0;
                        CopyStatusText = name;
                        // The product is divided as integers before being stored in the double, so
                        // the value is a whole percentage.
                        CopyStatusPercentage = (100 * (SelectedItems.Count - BackgroundActionExecuter.Instance.Count) / Math.Max(1, SelectedItems.Count));
                        CopyStatusFileText = (1 + SelectedItems.Count - BackgroundActionExecuter.Instance.Count) + " / " + SelectedItems.Count;

                        IPortableDevice portableDevice = WitnessDevice.Create(_portableDeviceId());
                        portableDevice.Connect();
                        try
                        {
                            PortableDeviceFile file = new PortableDeviceFile(item.Id, name, item.SizeInBytes, item.ModifiedDateTime, item.CreationDateTime);
                            portableDevice.DownloadFile(file, folder, CanDownloadCopy);
                        }
                        finally
                        {
                            portableDevice.Disconnect();
                        }
                        // After the download the file gets the creation and modification times the
                        // device reported.
                        SetFileTimes($"{folder}\\{name}", item.CreationDateTime, item.ModifiedDateTime);
                    }
                    catch (Exception)
                    {
                        // One flag shared by all queued jobs through the closure; any single
                        // failure marks the whole copy as failed.
                        copyFailed = true;
                    }
                });
            }

            // Queued after every item job. Its work is posted to the UI thread at Background
            // priority; on failure it shows the failure text and does not call completed, so the
            // step stays in copy view.
            BackgroundActionExecuter.Instance.Add(() =>
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                                                           {
                                                               if (copyFailed)
                                                               {
                                                                   CopyStatusText = Soltatec.Translation.LocalizedStrings.Step_WitnessFileSelection_CopyFailed;
                                                                   return;
                                                               }
                                                               completed();
                                                           }));
            });
        }

        /// <summary>
        /// Stores the per-file progress and keeps the download going only while copy view is shown.
        /// </summary>
        private bool CanDownloadCopy(int progress)
        {
            CopyStatusFilePercentage = progress;
            return IsCopyView;
        }

        /// <summary>
        /// Maps an item's device path to a folder under the temp folder by dropping the file name
        /// and everything up to the last ':'. Example: "Card:\DCIM\a.jpg" becomes "Card:\DCIM" and
        /// then "\DCIM", which is appended to the temp folder and created if missing. Any
        /// exception, or a result outside the temp folder, returns the temp folder itself.
        /// </summary>
        private string GetFullItemPath(PathModel item)
        {
            string result = GetFileSelectionDataFolder();

            try
            {
                string filePath = item.Path;

                // Remove filename
                int index = filePath.LastIndexOf('\\');
                // A separator at index 0 is left alone, so only a name after a non-leading
                // separator is removed.
                if (index > 0)
                {
                    filePath = filePath.Remove(index);
                }

                // Remove drive
                index = filePath.LastIndexOf(':');
                if (index > 0)
                {
                    filePath = filePath.Substring(index + 1);
                }

                string candidate = result + "\\" + filePath;

                if (IsPathInsideFolder(result, candidate))
                {
                    result = candidate;

                    if (!Directory.Exists(result))
                    {
                        Directory.CreateDirectory(result);
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }


        /// <summary>
        /// Delete and recreate, so the folder exists and is empty afterwards unless the delete
        /// failed.
        /// </summary>
        private void ResetFileSelectionDataFolder()
        {
            DeleteFileSelectionDataFolder();

            CreateFileSelectionDataFolder();
        }


        /// <summary>
        /// GetTempPath ends with a separator, so the fixed relative subfolder is appended directly.
        /// </summary>
        private string GetFileSelectionDataFolder()
        {
            return Path.GetTempPath() + "SOLTATEC\\XRY\\FileSelectionData";
        }

        /// <summary>
        /// Both paths are made absolute and the root gets a trailing separator, so a sibling such
        /// as "C:\T\FX\a" is not accepted for root "C:\T\F". The second test accepts the folder
        /// itself; comparison ignores case.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                || string.Equals(full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar, root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Delete errors are swallowed, so files that cannot be removed stay and the step carries
        /// on.
        /// </summary>
        private void DeleteFileSelectionDataFolder()
        {
            string tmpFolder = GetFileSelectionDataFolder();

            if (Directory.Exists(tmpFolder))
            {
                try
                {
                    Directory.Delete(tmpFolder, true);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Creates each of the three nested levels under the temp path when it is missing.
        /// </summary>
        private void CreateFileSelectionDataFolder()
        {
            string tmpFolder = Path.GetTempPath();
            tmpFolder = tmpFolder + "SOLTATEC";
            if (!Directory.Exists(tmpFolder))
            {
                Directory.CreateDirectory(tmpFolder);
            }

            tmpFolder = tmpFolder + "\\XRY";
            if (!Directory.Exists(tmpFolder))
            {
                Directory.CreateDirectory(tmpFolder);
            }

            tmpFolder = tmpFolder + "\\FileSelectionData";
            if (!Directory.Exists(tmpFolder))
            {
                Directory.CreateDirectory(tmpFolder);
            }
        }

        #endregion

        #region Browse device details

        /// <summary>
        /// Reads the device root once to build the root model, naming it with the device's friendly
        /// name, size 0 and the current time as dates. A null id skips everything and returns the
        /// previous readiness.
        /// </summary>
        public bool ConnectDevice(string portableDeviceId)
        {
            if (portableDeviceId != null)
            {
                var device = WitnessDevice.Create(portableDeviceId);
                device.Connect();
                PortableDeviceFolder root = device.GetContent();
                _rootItem = new FolderPathModel(this, null, root.Id, device.FriendlyName, device.FriendlyName, 0, DateTime.Now, DateTime.Now);
                device.Disconnect();

                IsDeviceReady = root.Files.Count > 0;
            }

            return IsDeviceReady;
        }
        /// <summary>
        /// The listing is cleared before awaiting the queue clear so the view empties at once. A
        /// missing folder Id leaves it empty. Subfolders whose names contain the volume separator
        /// become drive models, other subfolders become folder models, and files become picture,
        /// video, audio or plain file models by content type.
        /// </summary>
        private async Task SetCurrentFolderAsync(PathModel pathModel)
        {
            CurrentFolder = pathModel;

            Items.Clear();
            HasItemsToSelect = false;
            OnPropertyChanged("AreAllFilesSelected");

            await BackgroundActionExecuter.Instance.ClearAsync();

            if (string.IsNullOrEmpty(_currentFolder?.Id))
                return;

            IPortableDevice device = WitnessDevice.Create(_portableDeviceId());
            device.Connect();
            // If the id does not resolve to a folder the listing stays empty, but the device is
            // still disconnected below.
            if (device.ParseFolderId(_currentFolder.Id) is PortableDeviceFolder folder)
            {
                List<PathModel> drives = new List<PathModel>();
                foreach (var d in folder.Files.OfType<PortableDeviceFolder>())
                {
                    if (d.Name.Contains(System.IO.Path.VolumeSeparatorChar))
                    {
                        drives.Add(new DrivePathModel(this, _currentFolder, d.Id, d.Name, Soltatec.Translation.LocalizedStrings.Media_Drive, 0, d.CreationDateTime, d.ModifiedDateTime));
                    }
                    else
                    {
                        drives.Add(new FolderPathModel(this, _currentFolder, d.Id, d.Name, Soltatec.Translation.LocalizedStrings.Media_Folder, 0, d.CreationDateTime, d.ModifiedDateTime));
                    }
                }

                List<PathModel> files = new List<PathModel>();
                foreach (var f in folder.Files.OfType<PortableDeviceFile>())
                {
                    // Example: "clip.mp4" gives name "clip" and type "MP4"; a file without
                    // extension gets an empty type.
                    string name = System.IO.Path.GetFileNameWithoutExtension(f.Name);
                    string type = System.IO.Path.GetExtension(f.Name).ToUpper();
                    type = string.IsNullOrEmpty(type) ? string.Empty : type.Substring(1);

                    FilePathModel fileModel;
                    if (f.ContentType == ContentType.Picture)
                    {
                        fileModel = new PicturePathModel(this, _currentFolder, f.Id, name, type, f.FileSize, f.CreationDateTime, f.ModifiedDateTime);
                    }
                    else if (f.ContentType == ContentType.Video)
                    {
                        fileModel = new VideoPathModel(this, _currentFolder, f.Id, name, type, f.FileSize, f.CreationDateTime, f.ModifiedDateTime);
                    }
                    else if (f.ContentType == ContentType.Audio)
                    {
                        fileModel = new AudioPathModel(this, _currentFolder, f.Id, name, type, f.FileSize, f.CreationDateTime, f.ModifiedDateTime);
                    }
                    else
                    {
                        fileModel = new FilePathModel(this, _currentFolder, f.Id, name, type, f.FileSize, f.CreationDateTime, f.ModifiedDateTime);
                    }
                    files.Add(fileModel);
                }
                // Drives and folders come first in name order, then files with the newest date
                // first and ties by name.
                foreach (PathModel item in drives.OrderBy(x => x.Name))
                {
                    Items.Add(item);
                }
                foreach (PathModel item in files.OrderByDescending(x => x.Date).ThenBy(x => x.Name))
                {
                    Items.Add(item);
                }
            }
            device.Disconnect();
            // Recomputed after the listing is filled so the select-all state reflects the new
            // folder.
            HasItemsToSelect = Items.Any(x => x is FilePathModel);
            OnPropertyChanged("AreAllFilesSelected");
        }
        #endregion

        #region IPathService

        /// <summary>
        /// Only pictures get thumbnails. The job is queued under the file's Id so
        /// PrioritizeThumbnailJob can move it forward, and it is decoded at size 64. Any failure
        /// leaves the model's image unchanged.
        /// </summary>
        public void AddThumbnailJob(PathModel file)
        {
            if (!(file is PicturePathModel))
                return;

            // Background task
            BackgroundActionExecuter.Instance.Insert(file.Id, () =>
            {
                try
                {
                    IPortableDevice portableDevice = WitnessDevice.Create(_portableDeviceId());
                    portableDevice.Connect();
                    byte[] byteArray = portableDevice.DownloadFileToStream(new PortableDeviceFile(file.Id, file.Name));
                    portableDevice.Disconnect();

                    ImageSource thumbnail = ImageHelper.GetImage(byteArray, 64);
                    if (thumbnail != null)
                    {
                        file.Image = thumbnail;
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        public void PrioritizeThumbnailJob(PathModel file)
        {
            if (!(file is PicturePathModel))
                return;

            // Background task
            BackgroundActionExecuter.Instance.PrioritizeJob(file.Id);
        }

        /// <summary>
        /// The more specific model types are tested before their general counterparts; anything
        /// unmatched gets the plain file image.
        /// </summary>
        public ImageSource DefaultThumbnail(PathModel file)
        {
            if (file is DrivePathModel)
                return _driveThumbnail;
            else if (file is FolderPathModel)
                return _folderThumbnail;
            else if (file is PicturePathModel)
                return _pictureThumbnail;
            else if (file is VideoPathModel)
                return _videoThumbnail;
            else if (file is AudioPathModel)
                return _audioThumbnail;
            else
                return _fileThumbnail;
        }

        public bool CanSelect(PathModel file)
        {
            return file is FilePathModel;
        }

        public bool CanPreview(PathModel file)
        {
            return file is PicturePathModel || file is VideoPathModel || file is AudioPathModel;
        }

        #endregion

        #region Browse pages

        /// <summary>
        /// Matches by Id because the models are recreated on every listing, so a reference check
        /// would miss an item selected in an earlier visit.
        /// </summary>
        public bool Contains(PathModel item)
        {
            return SelectedItems.Any(x => x.Id == item.Id);
        }

        /// <summary>
        /// Duplicates by Id are ignored. After adding, group headers are recomputed: the first
        /// entry of each run of neighbours sharing the same Parent gets a header. Example: A and B
        /// under P, then C under Q gives headers on A and C only.
        /// </summary>
        public void Select(PathModel item)
        {
            if (Contains(item))
            {
                return;
            }

            SelectedItems.Add(item);
            PathModel previous = null;
            foreach (PathModel current in SelectedItems)
            {
                // Parents are compared by reference, so entries with separately created parent
                // models start new groups.
                if (previous != current.Parent)
                {
                    previous = current.Parent;
                    current.HasGroupHeader = true;
                }
                else
                {
                    current.HasGroupHeader = false;
                }
            }
            OnPropertyChanged("AreAllFilesSelected");
            if (IsTabSelected && SelectedItems.Count == 0)
            {
                ShowFileSelectionView();
            }
        }

        /// <summary>
        /// Removes the entry with the same Id, then recomputes the group headers the same way as
        /// Select; when the Selected tab becomes empty, the view falls back to the All tab.
        /// </summary>
        public void Remove(PathModel item)
        {
            PathModel toRemove = SelectedItems.FirstOrDefault(x => x.Id == item.Id);

            if (toRemove != null)
            {
                SelectedItems.Remove(toRemove);
                PathModel previous = null;
                foreach (PathModel current in SelectedItems)
                {
                    if (previous != current.Parent)
                    {
                        previous = current.Parent;
                        current.HasGroupHeader = true;
                    }
                    else
                    {
                        current.HasGroupHeader = false;
                    }
                }
                OnPropertyChanged("AreAllFilesSelected");
                if (IsTabSelected && SelectedItems.Count == 0)
                {
                    ShowFileSelectionView();
                }
            }
        }

        /// <summary>
        /// Re-adds every item to Items, resetting an image that equals its type's default thumbnail
        /// to null; sets the All-tab flags and closes any preview or copy view.
        /// </summary>
        private void ShowFileSelectionView()
        {
            var newList = Items.ToList();
            Items.Clear();

            foreach (var item in newList)
            {
                if (item.Image == DefaultThumbnail(item))
                {
                    item.Image = null;
                }

                Items.Add(item);
            }

            IsSelectionView = true;

            IsTabAll = true;
            IsTabSelected = false;
            IsCopyView = false;

            ClearPreview();
        }

        /// <summary>
        /// Sorts the selection by parent path, then date and name both descending, and marks a
        /// header whenever the parent name changes. Example: two files under "DCIM" then one under
        /// "Music" gives headers on the first and third.
        /// </summary>
        private void ShowSelectedFilesView()
        {
            var newList = SelectedItems.OrderBy(x => x.Parent.Path).ThenByDescending(x => x.Date).ThenByDescending(x => x.Name).ToList();
            SelectedItems.Clear();

            string previous = null;
            foreach (var item in newList)
            {
                if (previous != item.Parent.Name)
                {
                    previous = item.Parent.Name;
                    item.HasGroupHeader = true;
                }
                else
                {
                    item.HasGroupHeader = false;
                }
                if (item.Image == DefaultThumbnail(item))
                {
                    item.Image = null;
                }

                SelectedItems.Add(item);
            }

            IsSelectionView = true;

            IsTabAll = false;
            IsTabSelected = true;
            IsCopyView = false;

            ClearPreview();
        }

        /// <summary>
        /// Also drops any Back override, and returns to the Selected tab only if that tab was
        /// active and still has entries.
        /// </summary>
        private void ResetToSelectionMode()
        {
            BackCommand = null;
            if (IsTabSelected && SelectedItems.Count > 0)
            {
                ShowSelectedFilesView();
            }
            else
            {
                ShowFileSelectionView();
            }
        }

        #endregion

        #region Defaults

        /// <summary>
        /// Shared default images loaded from application resources; the view methods compare model
        /// images to them by reference.
        /// </summary>
        private static ImageSource _driveThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Xry.UI;component/Resources/Images/Files/Drive.png"));
        private static ImageSource _folderThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Xry.UI;component/Resources/Images/Files/Folder.png"));
        private static ImageSource _fileThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Xry.UI;component/Resources/Images/Files/File.png"));
        private static ImageSource _pictureThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Xry.UI;component/Resources/Images/Files/Image.png"));
        private static ImageSource _videoThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Xry.UI;component/Resources/Images/Files/Video.png"));
        private static ImageSource _audioThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Xry.UI;component/Resources/Images/Files/Audio.png"));

        #endregion
    }
}
