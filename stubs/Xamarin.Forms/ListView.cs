// Stand-in for Xamarin.Forms (not served): DataTemplate, cells and ListView. ListView holds one cell per
// item of ItemsSource (made from ItemTemplate, BindingContext = the item), remade when the source or its collection changes.
// A host taps a row with NotifyRowTapped(index) or sets SelectedItem: ItemSelected is raised.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Xamarin.Forms
{
    public abstract partial class ElementTemplate
    {
        readonly Func<object> _loadTemplate;

        internal ElementTemplate() { }

        internal ElementTemplate(Func<object> loadTemplate)
        {
            _loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));
        }

        public object CreateContent()
        {
            if (_loadTemplate == null)
                throw new InvalidOperationException("LoadTemplate should not be null");
            if (this is DataTemplateSelector)
                throw new InvalidOperationException("Cannot call CreateContent directly on a DataTemplateSelector");
            return _loadTemplate();
        }
    }

    public partial class DataTemplate : ElementTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }
    }

    public abstract partial class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            DataTemplate template = OnSelectTemplate(item, container);
            if (template is DataTemplateSelector)
                throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return template;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public abstract partial class Cell : Element { }

    [ContentProperty("View")]
    public partial class ViewCell : Cell
    {
        View _view;

        public View View
        {
            get => _view;
            set
            {
                if (_view == value)
                    return;
                OnPropertyChanging();
                if (_view != null)
                    OnChildRemoved(_view);
                _view = value;
                if (_view != null)
                    OnChildAdded(_view);
                OnPropertyChanged();
            }
        }

        internal override IEnumerable<Element> LogicalChildrenInternal
        {
            get
            {
                if (_view != null)
                    yield return _view;
            }
        }
    }

    public partial class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }
        public object SelectedItem { get; }
    }

    public enum SeparatorVisibility { Default, None }

    public partial class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).RebuildCells());
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).OnHeaderChanged(o, n));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);

        readonly List<Cell> _cells = new List<Cell>();

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }

        /// <summary>
        /// A tap in this stub only sets SelectedItem, which raises this event; Xamarin.Forms also
        /// raises ItemTapped and runs the cell's own tapped handling.
        /// </summary>
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        internal override IEnumerable<Element> LogicalChildrenInternal
        {
            get
            {
                if (Header is Element header)
                    yield return header;
                foreach (Cell cell in _cells)
                    yield return cell;
            }
        }

        void OnHeaderChanged(object oldValue, object newValue)
        {
            if (oldValue is Element o)
                OnChildRemoved(o);
            if (newValue is Element n)
                OnChildAdded(n);
        }

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged o)
                o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n)
                n.CollectionChanged += OnCollectionChanged;
            RebuildCells();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => RebuildCells();

        /// <summary>
        /// Any change, even one added item, drops and remakes every cell in this stub, so no cell
        /// object outlives a change; Xamarin.Forms updates its templated items per added, removed
        /// or moved item.
        /// </summary>
        void RebuildCells()
        {
            foreach (Cell cell in _cells)
                OnChildRemoved(cell);
            _cells.Clear();
            if (ItemsSource == null)
                return;
            foreach (object item in ItemsSource)
            {
                Cell cell = CreateCell(item);
                cell.BindingContext = item;
                _cells.Add(cell);
                OnChildAdded(cell);
            }
        }

        Cell CreateCell(object item)
        {
            DataTemplate template = ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            // With no template this stub makes a ViewCell holding a Label; Xamarin.Forms makes a
            // TextCell whose Text is the item's ToString().
            return template == null ? new ViewCell { View = new Label { Text = item?.ToString() } } : (Cell)template.CreateContent();
        }

        void OnSelectedItemChanged(object item)
        {
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item));
        }

        /// <summary>A finger tapping row index: selects its item (ItemSelected).</summary>
        public void NotifyRowTapped(int index, Cell cell = null)
            => SetValueFromRenderer(SelectedItemProperty, (cell ?? _cells[index]).BindingContext);
    }
}
