// Stand-in for XamBasePacket (not served here): observable side-menu entry (text, icons, navigation target).
using System;
using Prism.Mvvm;

namespace XamBasePacket.Models
{
    public class MenuItem : BindableBase
    {
        private string _text;
        private bool _isEnabled;
        private bool _isSelected;
        private string _normalIcon;
        private string _selectedIcon;
        private string _navigationPath;
        private Action _navigationCallback;

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value, () => RaisePropertyChanged(nameof(DisplayIcon)));
        }

        public string NormalIcon
        {
            get => _normalIcon;
            set => SetProperty(ref _normalIcon, value, () => RaisePropertyChanged(nameof(DisplayIcon)));
        }

        public string SelectedIcon
        {
            get => _selectedIcon;
            set => SetProperty(ref _selectedIcon, value, () => RaisePropertyChanged(nameof(DisplayIcon)));
        }

        /// <summary>SelectedIcon while selected (when set), NormalIcon otherwise.</summary>
        public string DisplayIcon => IsSelected && !string.IsNullOrEmpty(SelectedIcon) ? SelectedIcon : NormalIcon;

        /// <summary>Prism navigation URI opened when the entry is chosen.</summary>
        public string NavigationPath
        {
            get => _navigationPath;
            set => SetProperty(ref _navigationPath, value);
        }

        /// <summary>Action run when the entry is chosen.</summary>
        public Action NavigationCallback
        {
            get => _navigationCallback;
            set => SetProperty(ref _navigationCallback, value);
        }
    }
}
