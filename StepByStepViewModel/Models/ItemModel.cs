/*
 * A selectable list entry with a name, package names and an icon path. Its command flips Selected,
 * and its Image property loads the icon from disk each time it is read. A subclass here supplies a
 * fixed name with no packages or icon.
 */
using System;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Shared.Common;
using Shared.Commands;
using StepByStepViewModel.Interfaces;

namespace StepByStepViewModel.Models
{
    public class ItemModel : PropertyNotifier, ISelectable
    {
        private bool _selected;

        /// <summary>
        /// The parameterless constructor leaves Id as an empty Guid and SelectedCommand null.
        /// </summary>
        public ItemModel()
        {
        }

        public ItemModel(string name, string[] packages, string icon)
        {
            Name = name;
            Packages = packages;
            IconSrc = icon;
            // Each item built this way gets a fresh id, so two items with the same name still
            // differ.
            Id = Guid.NewGuid();
            SelectedCommand = new RelayCommand(x => Selected = !Selected);
        }

        public ICommand SelectedCommand { get; set; }

        public Guid Id { get; private set; }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        /// <summary>
        /// Opens the file again on each read. The OnLoad cache option reads the whole bitmap before
        /// the stream is disposed, so the image stays usable after the using block. A missing or
        /// unreadable file returns null instead of throwing.
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                if (!string.IsNullOrEmpty(IconSrc))
                {
                    try
                    {
                        using (var stream = new FileStream(IconSrc, FileMode.Open, FileAccess.Read))
                        {
                            var image = new BitmapImage();
                            image.BeginInit();
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.StreamSource = stream;
                            image.EndInit();
                            return image;
                        }
                    }
                    catch
                    {
                    }
                }

                return null;
            }
        }

        public string Name { get; set; }

        public string[] Packages { get; set; }

        public string IconSrc { get; set; }
    }

    public class DeletedSqlDataItemModel : ItemModel
    {
        public DeletedSqlDataItemModel() : base("Deleted SQL Data", null, null)
        { }
    }
}
