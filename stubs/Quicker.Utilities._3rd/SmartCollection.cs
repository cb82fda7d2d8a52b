// Replaces the SmartCollection<T> third-party piece (Quicker.Utilities._3rd; no registry serves it):
// an ObservableCollection whose Reset swaps all items and raises one Reset notification.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Quicker.Utilities._3rd
{
    public class SmartCollection<T> : ObservableCollection<T>
    {
        public SmartCollection()
        {
        }

        public SmartCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public void Reset(IEnumerable<T> range)
        {
            Items.Clear();
            if (range != null)
            {
                foreach (var item in range)
                {
                    Items.Add(item);
                }
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
