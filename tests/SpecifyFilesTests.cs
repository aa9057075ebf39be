/*
 * Tests for SpecifyFilesStep, which turns a prescan's found files into one bar per day and keeps a
 * selectable day range. Each bar counts only the files in the categories that are switched on. The
 * range has its own selection ends, and moving one end past the other pushes the other end along.
 * Steps are built through Listening, which starts listening before the test reads any bars, and
 * each test stops listening when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StepByStepViewModel.Steps.SpecifyFiles;
using Xry8;
using Xunit;
using static Xry8.PreScanModel;

namespace Xry.UI.Tests
{
    public class SpecifyFilesTests
    {
        static readonly DateTime Today = DateTime.Now.Date;

        /// <summary>
        /// Nine o'clock puts the file well inside its day, and bars are matched on the date alone.
        /// </summary>
        static FoundFile Found(FileCategory category, int daysAgo) => new FoundFile { Category = category, Date = Today.AddDays(-daysAgo).AddHours(9) };

        static SpecifyFilesStep Listening(PreScanModel model)
        {
            // The prescan is marked active and completed so the step uses its model.
            var step = new SpecifyFilesStep(new PreScan { IsActiveOrCompleted = true, IsCompleted = true, Model = model });
            step.StartListen();
            return step;
        }

        static double[] Bars(SpecifyFilesStep step, params int[] daysAgo) =>
            daysAgo.Select(x => step.RangeSelection.Items.Single(day => day.Date == Today.AddDays(-x)).TotalSize).ToArray();

        [Fact]
        public void EachDaysBarCountsThatDaysFilesInTheSelectedCategories()
        {
            var step = Listening(new PreScanModel
            {
                Files = new List<FoundFile>
                {
                    Found(FileCategory.Photo, 0), Found(FileCategory.Photo, 0), Found(FileCategory.Video, 0),
                    Found(FileCategory.Document, 1), Found(FileCategory.WebData, 3), Found(FileCategory.Other, 3),
                    Found(FileCategory.Audio, 30),
                }
            });
            // With no category selected, every bar is zero.
            Assert.Equal(new double[] { 0, 0, 0 }, Bars(step, 0, 1, 3));

            step.IsPhotosSelected = true;
            step.IsVideosSelected = true;
            step.IsDocumentsSelected = true;
            step.IsOtherFilesSelected = true;
            // Day 0 counts two photos and a video, giving 3. Day 1 counts the document, giving 1.
            // Day 3 counts only Other, giving 1, because web data is not selected.
            Assert.Equal(new double[] { 3, 1, 1 }, Bars(step, 0, 1, 3));

            step.IsPhotosSelected = false;
            step.IsWebDataSelected = true;
            step.IsAudioSelected = true;
            // Day 0 now counts only the video, giving 1. Day 3 counts web data plus other, giving
            // 2. The total of 4 shows that the audio file from 30 days ago falls in no bar.
            Assert.Equal(new double[] { 1, 1, 2 }, Bars(step, 0, 1, 3));
            Assert.Equal(4, step.RangeSelection.Items.Sum(x => x.TotalSize));
            step.StopListen();
        }

        [Fact]
        public void TheDaysInsideTheRangeAreSelectedAndTheEndsPushEachOther()
        {
            var range = Listening(new PreScanModel()).RangeSelection;
            // The range includes both ends, so it holds one more item than NumberOfDays.
            Assert.Equal(range.NumberOfDays + 1, range.Items.Count);
            Assert.All(range.Items, x => Assert.True(x.IsSelected));

            range.SelectionEnd = 10;
            range.SelectionStart = 4;
            // Exactly indexes 4 to 10 inclusive are selected.
            Assert.Equal(Enumerable.Range(0, range.Items.Count).Select(x => x >= 4 && x <= 10), range.Items.Select(x => x.IsSelected));

            range.SelectionStart = 12;
            // A start of 12 passes the end of 10, so the end is pushed to 13.
            Assert.Equal(13, range.SelectionEnd);
            range.SelectionEnd = 6;
            // An end of 6 falls below the start of 12, so the start is pushed back to 5.
            Assert.Equal(5, range.SelectionStart);
            range.StopListen();
        }

        [Fact]
        public void WithoutAPreScanModelEveryBarIsEmpty()
        {
            // A null prescan model gives zero bars even with categories selected.
            var step = Listening(null);
            step.IsPhotosSelected = true;
            step.IsOtherFilesSelected = true;
            Assert.All(step.RangeSelection.Items, x => Assert.Equal(0, x.TotalSize));
            step.StopListen();
        }
    }
}
