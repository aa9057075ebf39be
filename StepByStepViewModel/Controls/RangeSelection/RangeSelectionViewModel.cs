/*
 * Builds one day column for each date in a window ending today, and tracks a start and end
 * selection across those columns. Each column sums sizes from a shared list of per-date size
 * functions. StartListen fills the columns and then recomputes every column's total once a second,
 * until StopListen clears the busy flag. Change decides which functions count toward the totals by
 * matching delegates. Selection positions are day offsets from the window's first day, kept at
 * least one day apart, and each change re-marks which columns fall inside.
 */
using System;
using Shared.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace StepByStepViewModel.Controls.RangeSelection
{
    /// <summary>
    /// One day's column, holding one CategoryItem per size function. Its total counts only enabled
    /// items and is refreshed only when Update is called.
    /// </summary>
    public class CategoryCollection : PropertyNotifier
    {
        private bool _isSelected;
        public DateTime Date { get; }
        public IEnumerable<CategoryItem> Items { get; }

        public double TotalSize { get; private set; }
        /// <summary>
        /// Three quarters of the total; for example, a total of 40 gives 30.
        /// </summary>
        public double TotalSize_Converter => TotalSize * 0.75;

        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                OnPropertyChanged(nameof(Opacity_Converter));
            }
        }

        /// <summary>
        /// Unselected columns are drawn at 0.2 opacity. The IsSelected setter raises this property
        /// as well, so bindings refresh.
        /// </summary>
        public double Opacity_Converter => IsSelected ? 1.0 : 0.2;

        /// <summary>
        /// Items start with IsEnabled false, so TotalSize stays 0 until Change enables a function
        /// and Update runs.
        /// </summary>
        public CategoryCollection(DateTime date, List<Func<DateTime, int>> getFuncs)
        {
            Date = date;
            var list = new List<CategoryItem>();
            foreach(var func in getFuncs)
            {
                list.Add(new CategoryItem(date, func));
            }
            Items = list;
        }

        /// <summary>
        /// Calls each enabled item's function for this date, so the sizes are re-queried on every
        /// update; for example, enabled items reporting 10 and 5 give 15.
        /// </summary>
        public void Update()
        {
            double size = 0.0;
            foreach (var item in Items)
            {
                if (item.IsEnabled)
                {
                    size += item.Size;
                }
            }
            TotalSize = size;
            OnPropertyChanged(nameof(TotalSize));
            OnPropertyChanged(nameof(TotalSize_Converter));
        }
    }

    public class CategoryItem : PropertyNotifier
    {
        private DateTime _date;
        /// <summary>
        /// Change compares this delegate with the one it is given to decide which items to toggle.
        /// </summary>
        public Func<DateTime, int> _getSizeFunc;
        public double Size => _getSizeFunc(_date);
        public bool IsEnabled { get; set; }

        public CategoryItem(DateTime date, Func<DateTime, int> getSizeFunc)
        {
            _date = date;
            _getSizeFunc = getSizeFunc;
        }
    }

    public class RangeSelectionViewModel : PropertyNotifier
    {
        private bool _isBusy;
        private double _selectionStart;
        private double _selectionEnd;
        private List<Func<DateTime, int>> _getFuncs;

        /// <summary>
        /// The window has a fixed length. Counting today, it covers 22 dates, at offsets 0 through
        /// 21.
        /// </summary>
        public int NumberOfDays => 21;

        public ObservableCollection<CategoryCollection> Items { get; } = new ObservableCollection<CategoryCollection>();

        public RangeSelectionViewModel(List<Func<DateTime, int>> getFuncs)
        {
            _selectionStart = 0;
            // The initial selection spans the whole window, from offset 0 to 21.
            _selectionEnd = NumberOfDays;
            _getFuncs = getFuncs;
        }

        /// <summary>
        /// Sets the flag on each item, across all days, whose size function equals the given one.
        /// It then recomputes every day's total at once rather than waiting for the next polling
        /// tick.
        /// </summary>
        public void Change(Func<DateTime, int> func, bool isEnabled)
        {
            foreach (var item in Items)
            {
                foreach(var inner in item.Items)
                {
                    if (inner._getSizeFunc == func)
                    {
                        inner.IsEnabled = isEnabled;
                    }
                }
                item.Update();
            }
        }

        /// <summary>
        /// A second call returns immediately while _isBusy is still true from an earlier call.
        /// Being async void, it cannot be awaited by callers.
        /// </summary>
        public async void StartListen()
        {
            if (_isBusy)
            {
                return;
            }
            _isBusy = true;

            Items.Clear();
            // Starts 21 days before today and adds one column per day through today, giving 22
            // columns.
            var date = DateTime.Now.Date.AddDays(-NumberOfDays);
            while (date <= DateTime.Now.Date)
            {
                Items.Add(new CategoryCollection(date, _getFuncs));
                date = date.AddDays(1);
            }

            // Marks the new columns against the current selection now, since the selection setters
            // may have run before any columns existed.
            UpdateSelection();

            // Refreshes every column's total once per second while _isBusy stays true; StopListen
            // ends the loop at its next check.
            while (_isBusy)
            {
                foreach (var item in Items)
                {
                    item.Update();
                }
                await Task.Delay(1000);
            }
        }

        public void StopListen()
        {
            _isBusy = false;
        }

        public string SelectionStartText
        {
            get
            {
                // Turns the start offset into a date: offset 3 gives today minus 21 plus 3, that
                // is, 18 days ago. A fractional offset adds part of a day, and the time part is
                // dropped when the date is formatted.
                return DateTime.Now.Date.AddDays(-NumberOfDays).AddDays(_selectionStart).ToShortDateString();
            }
        }

        public double SelectionStart
        {
            get
            {
                return _selectionStart;
            }
            set
            {
                _selectionStart = value;
                // Keeps the end at least one day after the start. Moving the end goes through its
                // own setter, which notifies and refreshes the selection.
                if (SelectionEnd < _selectionStart + 1)
                    SelectionEnd = _selectionStart + 1;
                OnPropertyChanged(nameof(SelectionStart));
                UpdateSelection();
            }
        }

        public string SelectionEndText
        {
            get
            {
                return DateTime.Now.Date.AddDays(-NumberOfDays).AddDays(_selectionEnd).ToShortDateString();
            }
        }

        public double SelectionEnd
        {
            get
            {
                return _selectionEnd;
            }
            set
            {
                _selectionEnd = value;
                // Keeps the start at least one day before the end; for example, setting the end to
                // 4 while the start is 6 moves the start to 3.
                if (SelectionStart > _selectionEnd - 1)
                    SelectionStart = _selectionEnd - 1;
                OnPropertyChanged(nameof(SelectionEnd));
                UpdateSelection();
            }
        }

        private void UpdateSelection()
        {
            OnPropertyChanged(nameof(SelectionStartText));
            OnPropertyChanged(nameof(SelectionEndText));
            foreach (var item in Items)
            {
                // A column is selected when its date lies between the start and end dates, both
                // inclusive, counted from the window's first day.
                item.IsSelected = item.Date >= DateTime.Now.Date.AddDays(-NumberOfDays).AddDays(_selectionStart) && item.Date <= DateTime.Now.Date.AddDays(-NumberOfDays).AddDays(_selectionEnd);
            }
        }
    }
}
