/*
 * Shows a list of apps for multi-selection and fills it either all at once or step by step from a
 * pre-scan of the device. On entry the step subscribes to the pre-scan service's StateChanged
 * event. With no service, or a scan that is neither active nor completed, every item is shown at
 * once. Otherwise each state change adds the items the scan reports as installed, plus an optional
 * placeholder row that stands for all items not shown. After the full list is shown, scan updates
 * are ignored until Reset, which a device change also triggers. GetSelectedAppNames turns the
 * user's choice into names and expands the placeholder into every hidden item.
 */
using Shared.Commands;
using Shared.Interfaces;
using Shared.Interfaces.DeviceConnection;
using StepByStepViewModel.Controls;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using StepByStepViewModel.StepSelections.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xry8;

namespace StepByStepViewModel.Steps
{
	public class AppListSelectionStep : Step, INavigationHost, ISimpleDeviceConnectionObserver
	{
		bool _isPreScanning;
		bool _hasNoApps;
		bool _showNext;
		string _setupInfo;
		/// <summary>
		/// Placeholder row used only during pre-scan; ticking it means "every item the scan did not
		/// list".
		/// </summary>
		readonly UninstalledAppsItemModel _uninstalledAppsItem = new UninstalledAppsItemModel();
		readonly List<ItemModel> _allItems;
		/// <summary>
		/// Mirrors the contents of Items so duplicate checks are cheap; every add or remove must
		/// touch both collections together.
		/// </summary>
		readonly HashSet<ItemModel> _visibleItems = new HashSet<ItemModel>();
		readonly bool _showItemForUninstalledApps;
		readonly string _setupInfoWithPreScanning;
		readonly string _setupInfoNormal;
		/// <summary>
		/// Once true, ShowAllApps and UpdateFromPreScanService return at once, so the list only
		/// grows until Reset clears this flag.
		/// </summary>
		bool _showingAll;

		ObservableCollection<ItemModel> Items { get; }
		public MultipleChoiceListViewModel<ItemModel> Multi { get; }

		public bool IsPreScanning
		{
			get { return _isPreScanning; }
			private set
			{
				if (_isPreScanning != value)
				{
					_isPreScanning = value;
					OnPropertyChanged(nameof(IsPreScanning));
				}
			}
		}

		public bool HasNoApps
		{
			get { return _hasNoApps; }
			private set
			{
				if (_hasNoApps != value)
				{
					_hasNoApps = value;
					OnPropertyChanged(nameof(HasNoApps));
				}
			}
		}

		public NamedCommand NextCommand { get; set; }
		public NamedCommand AbortCommand { get; set; }

		public bool ShowNext
		{
			get { return _showNext; }
			set
			{
				if (_showNext != value)
				{
					_showNext = value;
					OnPropertyChanged(nameof(ShowNext));
				}
			}
		}

		public string SetupInfo
		{
			get { return _setupInfo; }
			set
			{
				if (_setupInfo != value)
				{
					_setupInfo = value;
					OnPropertyChanged(nameof(SetupInfo));
				}
			}
		}

		public UserSelection UserSelection { get; set; }
		IPreScanService PreScanService { get; set; }
		public NamedCommand BackCommand { get; set; }

		public AppListSelectionStep(IStepMediator progress,
			List<ItemModel> items,
			bool showItemForUninstalledApps,
			IPreScanService preScanService,
			string setupInfoNormal, string setupInfoWithPreScanning)
		{
			_allItems = items;
			_showItemForUninstalledApps = showItemForUninstalledApps;
			_setupInfoNormal = setupInfoNormal;
			_setupInfoWithPreScanning = setupInfoWithPreScanning;
			PreScanService = preScanService;
			Items = new ObservableCollection<ItemModel>();
			Multi = new MultipleChoiceListViewModel<ItemModel>()
			{
				SelectableItems = Items,
				IsMultiSelect = true,
				IsSingleSelect = false
			};
			NextCommand = new NamedCommand(Soltatec.Translation.LocalizedStrings.Identification_Next, _ =>
			{
				progress.NotifyStatus(StepStatus.Completed, this);
			});
			// The list starts empty; OnEntered fills it.
			Reset();
		}

		public void Reset()
		{
			_showingAll = false;
			SetupInfo = _setupInfoNormal;
			IsPreScanning = false;
			ShowNext = false;
			_visibleItems.Clear();
			Items.Clear();
			UpdateHasNoApps();
		}

		private void ShowItemInList(ItemModel item)
		{
			// HashSet.Add returns false for an item already shown, so repeated scan updates add no
			// duplicate rows.
			if (_visibleItems.Add(item))
			{
				// A new row takes the current select-all state, so rows added while select-all is
				// on arrive ticked.
				item.Selected = Multi.SelectAll;
				Items.Add(item);
			}
		}

		private void ShowAllApps()
		{
			if (_showingAll)
			{
				return;
			}

			_showingAll = true;
			SetupInfo = _setupInfoNormal;
			IsPreScanning = false;
			ShowNext = true;
			foreach (var i in _allItems.Where(x => !_visibleItems.Contains(x)))
			{
				ShowItemInList(i);
			}

			// Every real item is listed now, so the placeholder would stand for nothing and is
			// dropped from both collections.
			if (_visibleItems.Remove(_uninstalledAppsItem))
			{
				Items.Remove(_uninstalledAppsItem);
			}

			UpdateHasNoApps();
		}

		private void UpdateHasNoApps()
		{
			// An empty list counts as "no apps" only when a pre-scan service exists; with no
			// service and no items, HasNoApps stays false. Select-all is disabled while HasNoApps
			// is true.
			HasNoApps = Items.Count == 0 && PreScanService != null;
			Multi.IsSelectAllEnabled = !HasNoApps;
		}

		public List<string> GetSelectedAppNames()
		{
			switch (UserSelection)
			{
				case UserSelection.All:
					// All returns every item's name, whether it is shown or ticked or not.
					return _allItems.Select(x => x.Name).ToList();

				case UserSelection.Some:
					// Ticked visible rows, leaving out the placeholder, which is handled below.
					var result = Items.Where(x => x.Selected && x != _uninstalledAppsItem).Select(x => x.Name).ToList();

					// Example: items A, B and C; the scan showed A and the placeholder; A is
					// unticked and the placeholder ticked, so the result is B and C.
					if (_uninstalledAppsItem.Selected && _visibleItems.Contains(_uninstalledAppsItem))
					{
						var uninstalledAppsNames = _allItems.Where(x => !_visibleItems.Contains(x)).Select(x => x.Name);
						result.AddRange(uninstalledAppsNames);
					}

					return result;
			}
			// Any other selection, such as None, yields an empty list.
			return new List<string>();
		}

		public override void OnEntered()
		{
			if (PreScanService != null)
			{
				// OnExitted removes this handler, so each entry must be paired with an exit or the
				// handler runs more than once per event.
				PreScanService.StateChanged += UpdateFromPreScanService;
			}

			UpdateAfterEntered();
		}

		private void UpdateAfterEntered()
		{
			if (PreScanService == null || !PreScanService.IsActiveOrCompleted)
			{
				ShowAllApps();
			}
			else
			{
				// The scan may have progressed before entry, so its current state is applied now
				// rather than at the next event.
				UpdateFromPreScanService(this, null);
			}
		}

		public override void OnExitted()
		{
			if (PreScanService != null)
			{
				PreScanService.StateChanged -= UpdateFromPreScanService;
			}
		}

		void UpdateFromPreScanService(object sender, EventArgs e)
		{
			if (_showingAll)
			{
				return;
			}

			if (!PreScanService.IsActiveOrCompleted)
			{
				// Nothing to do 
				return;
			}

			var installedApps = PreScanService.Model?.Apps;
			// A finished scan with no app list is treated as if pre-scanning were off.
			if (installedApps == null && PreScanService.IsCompleted)
			{
				// Pre-scanning not possible, handle it the same as if not activated.
				ShowAllApps();
				return;
			}

			SetupInfo = _setupInfoWithPreScanning;
			// While the scan runs, the busy state is shown and Next stays hidden; both flip when
			// it completes.
			IsPreScanning = !PreScanService.IsCompleted;
			ShowNext = PreScanService.IsCompleted;

			if (_showItemForUninstalledApps)
			{
				ShowItemInList(_uninstalledAppsItem);
			}

			// The app list can still be null while the scan runs; an empty set then matches no
			// items, so only the placeholder appears.
			var installedAppsSet = new HashSet<string>(installedApps ?? new List<string>());
			foreach (var i in _allItems.Where(x => !_visibleItems.Contains(x)))
			{
				// An item is shown unless the check reports None for its packages against the
				// installed set.
				if (PreScanModel.IsPackageInstalled(i.Packages, installedAppsSet) != PreScanModel.PackageInstalled.None)
				{
					ShowItemInList(i);
				}
			}

			UpdateHasNoApps();
		}

		public void OnConnectedDeviceChanged()
		{
			// Clears the list and _showingAll; while entered, the next StateChanged event refills
			// it, otherwise the next OnEntered does.
			Reset();
		}
	}
}
