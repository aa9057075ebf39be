/*
 * Feeds the date range selector of the file selection step with per-day file counts from the
 * prescan. Each file category gets one counting delegate, registered with the
 * RangeSelectionViewModel in the constructor; Update later passes the same delegate instances
 * together with each category's checkbox state so the selector can include or leave out that
 * category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltatec.Translation;
using StepByStepViewModel.Controls.RangeSelection;
using Xry8;

namespace StepByStepViewModel.Steps.SpecifyFiles
{
    public partial class SpecifyFilesStep
    {
        /// <summary>
        /// Kept in fields so Update can hand RangeSelection the very delegates it was built with.
        /// </summary>
        private readonly Func<DateTime, int> _getPhotos;
        private readonly Func<DateTime, int> _getVideos;
        private readonly Func<DateTime, int> _getAudio;
        private readonly Func<DateTime, int> _getDocuments;
        private readonly Func<DateTime, int> _getWebData;
        private readonly Func<DateTime, int> _getOtherFiles;

        public SpecifyFilesStep(IPreScanService preScanService)
        {
            _preScanService = preScanService;
            Name = LocalizedStrings.Step_SpecifyFiles_Name;
            Title = LocalizedStrings.Step_SpecifyFiles_Title;
            IsStepVisible = true;

            _getPhotos = date => CountFiles(PreScanModel.FileCategory.Photo, date);
            _getVideos = date => CountFiles(PreScanModel.FileCategory.Video, date);
            _getAudio = date => CountFiles(PreScanModel.FileCategory.Audio, date);
            _getDocuments = date => CountFiles(PreScanModel.FileCategory.Document, date);
            _getWebData = date => CountFiles(PreScanModel.FileCategory.WebData, date);
            _getOtherFiles = date => CountFiles(PreScanModel.FileCategory.Other, date);
            RangeSelection = new RangeSelectionViewModel(new List<Func<DateTime, int>>
            {
                _getPhotos, _getVideos, _getAudio, _getDocuments, _getWebData, _getOtherFiles
            });
        }

        private int CountFiles(PreScanModel.FileCategory category, DateTime date)
        {
            // Counts files of the category whose date falls on the same calendar day, ignoring the
            // time of day; with no service or no model yet the count is 0. Example: files dated 3
            // May 08:00 and 3 May 23:59 both count for any time on 3 May.
            return _preScanService?.Model?.Files.Count(x => x.Category == category && x.Date.Date == date.Date) ?? 0;
        }

        private void Update()
        {
            RangeSelection.Change(_getPhotos, IsPhotosSelected);
            RangeSelection.Change(_getVideos, IsVideosSelected);
            RangeSelection.Change(_getAudio, IsAudioSelected);
            RangeSelection.Change(_getDocuments, IsDocumentsSelected);
            RangeSelection.Change(_getWebData, IsWebDataSelected);
            RangeSelection.Change(_getOtherFiles, IsOtherFilesSelected);
        }
    }
}
