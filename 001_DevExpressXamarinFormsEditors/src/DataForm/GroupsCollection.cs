/*
 * Holds the data form's groups and keeps names unique on insert: a new group replaces any held
 * group with the same GroupName. Every held group's PropertyChanged is forwarded through
 * ItemPropertyChanged, with the group as sender.
 */
using DevExpress.Core;

using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;

namespace DevExpress.XamarinForms.DataForm {
    internal class DataFormGroupsCollection : ObservableCollectionCore<DataFormGroup> {
        internal event ItemPropertyChangedEventHandler ItemPropertyChanged;
        protected override void InsertItem(int index, DataFormGroup item) {
            if(item == null)
                return;
            // Looked up before the insert, so the new item cannot be found as its own duplicate.
            DataFormGroup existingGroup = this.FirstOrDefault(g => g.GroupName == item.GroupName);

            // Inside this update block OnCollectionChanged skips its handler bookkeeping, so this
            // method subscribes the new group and unsubscribes the replaced one itself.
            BeginUpdate();
            base.InsertItem(index, item);
            item.PropertyChanged += OnItemPropertyChanged;

            if(existingGroup != null) {
                existingGroup.PropertyChanged -= OnItemPropertyChanged;
                Remove(existingGroup);
            }
            EndUpdate();
        }
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
            ItemPropertyChanged?.Invoke(sender, e);
        }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
            base.OnCollectionChanged(e);
            // Changes made between BeginUpdate and EndUpdate are not handled here; the code that
            // starts the block must manage the handlers itself, as InsertItem does.
            if(IsLockUpdate)
                return;
            if(e.NewItems != null) {
                foreach(DataFormGroup item in e.NewItems) {
                    item.PropertyChanged += OnItemPropertyChanged;
                }
            }
            if(e.OldItems != null) {
                foreach(DataFormGroup item in e.OldItems) {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }
            }
        }
        internal delegate void ItemPropertyChangedEventHandler(object sender, PropertyChangedEventArgs args);
    }
}
