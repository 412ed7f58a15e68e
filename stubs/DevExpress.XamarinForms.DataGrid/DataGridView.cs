// Stand-in for DevExpress.XamarinForms.DataGrid (not served): a small working grid (filter row, sort, group with count summary, gestures, pull to refresh) with the members SiteTable uses, plus what a host reads and does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/xamarin/2014/forms/datagrid", "DevExpress.XamarinForms.DataGrid")]

namespace DevExpress.XamarinForms.DataGrid {
    public static class Initializer {
        // Calling it loads this assembly, so the XAML loader finds its xmlns definition.
        public static void Init() { }
    }

    public enum AutoFilterCondition { Default, Contains }
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum SummaryType { None, Count }

    public class DataGridGestureEventArgs : EventArgs {
        public DataGridGestureEventArgs(int rowHandle, string fieldName, object item) {
            RowHandle = rowHandle;
            FieldName = fieldName;
            Item = item;
        }
        public int RowHandle { get; }
        public string FieldName { get; }
        public object Item { get; }
    }

    public abstract class GridColumn {
        static int groupCounter;
        object autoFilterValue;
        ColumnSortOrder sortOrder;
        int sortIndex = -1;
        bool isGrouped;
        internal DataGridView Owner;
        internal int GroupIndex;

        public string FieldName { get; set; }
        public string Caption { get; set; }
        public double Width { get; set; }
        public double MinWidth { get; set; }
        public AutoFilterCondition AutoFilterCondition { get; set; }
        public object AutoFilterValue { get => autoFilterValue; set => Set(ref autoFilterValue, value); }
        public ColumnSortOrder SortOrder { get => sortOrder; set => Set(ref sortOrder, value); }
        public int SortIndex { get => sortIndex; set => Set(ref sortIndex, value); }
        public bool IsGrouped {
            get => isGrouped;
            set {
                if(value && !isGrouped)
                    GroupIndex = ++groupCounter;
                Set(ref isGrouped, value);
            }
        }

        void Set<T>(ref T field, T value) {
            field = value;
            Owner?.Refresh();
        }
        internal object GetCellValue(object item) => item?.GetType().GetProperty(FieldName)?.GetValue(item);
        // What sorting and grouping compare: the value, or its text where values can't be compared (an ImageSource).
        internal object GetSortValue(object item) {
            object value = GetCellValue(item);
            return value == null || value is IComparable ? value : Convert.ToString(value);
        }
        internal bool Matches(object item) {
            string text = Convert.ToString(GetCellValue(item)) ?? "", filter = Convert.ToString(AutoFilterValue);
            return AutoFilterCondition == AutoFilterCondition.Contains
                ? text.Contains(filter, StringComparison.OrdinalIgnoreCase)
                : text.StartsWith(filter, StringComparison.OrdinalIgnoreCase);
        }
    }
    public class TextColumn : GridColumn { }
    public class ImageColumn : GridColumn { }

    public class GridColumnCollection : ObservableCollection<GridColumn> {
        public GridColumn GetColumnByFieldName(string fieldName) => this.FirstOrDefault(c => c.FieldName == fieldName);
    }

    public class GridColumnSummary {
        public string FieldName { get; set; }
        public SummaryType Type { get; set; }
    }

    public class ColumnHeaderStyle {
        public Color BackgroundColor { get; set; }
        public Color BorderColor { get; set; }
        public double FontSize { get; set; }
        public Color FontColor { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public double HorizontalLineThickness { get; set; }
    }

    // One line the grid shows. A group row (RowHandle < 0) has GroupColumn, GroupValue, Count and Summary;
    // a data row (RowHandle >= 0) has Item and Cells (the values of Columns, in their order). Level: group depth.
    public record GridRowInfo(int RowHandle, int Level, GridColumn GroupColumn, object GroupValue, int Count, string Summary, object Item, IReadOnlyList<object> Cells) {
        public bool IsGroupRow => RowHandle < 0;
        public override string ToString() => IsGroupRow
            ? $"{GroupColumn.Caption}: {GroupValue} ({Summary})"
            : string.Join(" | ", Cells);
    }

    public class DataGridView : View {
        // RowHandle of the DataGridGestureEventArgs of a press on a column header.
        public const int ColumnHeaderRowHandle = int.MinValue;

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(DataGridView), null,
            propertyChanged: (b, o, n) => ((DataGridView)b).OnItemsSourceChanged(o, n));
        public static readonly BindableProperty PullToRefreshCommandProperty = BindableProperty.Create(nameof(PullToRefreshCommand), typeof(ICommand), typeof(DataGridView), null);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(DataGridView), false, BindingMode.TwoWay);

        readonly List<object> rows = new List<object>();
        readonly List<GridRowInfo> visibleRows = new List<GridRowInfo>();

        public DataGridView() {
            Columns.CollectionChanged += (s, e) => {
                foreach(GridColumn column in Columns)
                    column.Owner = this;
                Refresh();
            };
            GroupSummaries.CollectionChanged += (s, e) => Refresh();
        }

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public ICommand PullToRefreshCommand { get => (ICommand)GetValue(PullToRefreshCommandProperty); set => SetValue(PullToRefreshCommandProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public bool ShowAutoFilterRow { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public ObservableCollection<GridColumnSummary> GroupSummaries { get; } = new ObservableCollection<GridColumnSummary>();
        public ColumnHeaderStyle ColumnHeaderStyle { get; set; }
        public event EventHandler<DataGridGestureEventArgs> LongPress;
        public event EventHandler<DataGridGestureEventArgs> TapConfirmed;

        public object GetItem(int rowHandle) => rowHandle >= 0 ? rows[rowHandle] : null;
        // What the grid shows, top to bottom: group rows and data rows.
        public IReadOnlyList<GridRowInfo> VisibleRows => visibleRows;

        // Gestures, as a finger would make them.
        public void TapRow(int rowHandle, string fieldName = null) =>
            TapConfirmed?.Invoke(this, new DataGridGestureEventArgs(rowHandle, fieldName, GetItem(rowHandle)));
        public void LongPressColumn(string fieldName) =>
            LongPress?.Invoke(this, new DataGridGestureEventArgs(ColumnHeaderRowHandle, fieldName, null));
        // Sets IsRefreshing and runs PullToRefreshCommand, whose code ends refreshing.
        public void PullToRefresh() {
            if(!IsPullToRefreshEnabled)
                return;
            IsRefreshing = true;
            if(PullToRefreshCommand?.CanExecute(null) == true)
                PullToRefreshCommand.Execute(null);
        }
        // Types text into the filter row's cell of a column.
        public void SetFilterText(string fieldName, string text) => Columns.GetColumnByFieldName(fieldName).AutoFilterValue = text;

        void OnItemsSourceChanged(object oldValue, object newValue) {
            if(oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if(newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
            Refresh();
        }
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        internal void Refresh() {
            List<GridColumn> filters = Columns.Where(c => !string.IsNullOrEmpty(Convert.ToString(c.AutoFilterValue))).ToList();
            List<GridColumn> groups = Columns.Where(c => c.IsGrouped).OrderBy(c => c.GroupIndex).ToList();
            IEnumerable<GridColumn> sorts = groups.Concat(Columns.Where(c => !c.IsGrouped && c.SortOrder != ColumnSortOrder.None)
                .OrderBy(c => c.SortIndex < 0 ? int.MaxValue : c.SortIndex));
            IEnumerable<object> items = (ItemsSource as IEnumerable)?.Cast<object>().Where(i => filters.All(c => c.Matches(i))) ?? Enumerable.Empty<object>();
            IOrderedEnumerable<object> sorted = null;
            foreach(GridColumn column in sorts) {
                Func<object, object> key = column.GetSortValue;
                bool descending = column.SortOrder == ColumnSortOrder.Descending;
                sorted = sorted == null
                    ? (descending ? items.OrderByDescending(key) : items.OrderBy(key))
                    : (descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
            }
            rows.Clear();
            rows.AddRange(sorted ?? items);
            visibleRows.Clear();
            int groupHandle = 0;
            AddRows(0, rows.Count, 0, groups, ref groupHandle);
        }
        void AddRows(int start, int end, int level, List<GridColumn> groups, ref int groupHandle) {
            if(level == groups.Count) {
                for(int i = start; i < end; i++)
                    visibleRows.Add(new GridRowInfo(i, level, null, null, 0, null, rows[i], Columns.Select(c => c.GetCellValue(rows[i])).ToList()));
                return;
            }
            GridColumn column = groups[level];
            for(int i = start, j; i < end; i = j) {
                object value = column.GetSortValue(rows[i]);
                for(j = i + 1; j < end && Equals(column.GetSortValue(rows[j]), value); j++) { }
                string summary = string.Join(", ", GroupSummaries.Where(s => s.Type == SummaryType.Count).Select(s => $"Count = {j - i}"));
                visibleRows.Add(new GridRowInfo(--groupHandle, level, column, value, j - i, summary, null, null));
                AddRows(i, j, level + 1, groups, ref groupHandle);
            }
        }
    }
}
