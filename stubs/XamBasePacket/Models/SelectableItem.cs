// Stand-in for XamBasePacket (not served here): list row wrapping a value with an observable IsSelected flag.
using Prism.Mvvm;

namespace XamBasePacket.Models
{
    public class SelectableItem<T> : BindableBase
    {
        private T _item;
        private bool _isSelected;

        public SelectableItem(T item)
        {
            _item = item;
        }

        public T Item
        {
            get => _item;
            set => SetProperty(ref _item, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
