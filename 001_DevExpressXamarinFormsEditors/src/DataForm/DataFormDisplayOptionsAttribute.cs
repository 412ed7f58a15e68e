/*
 * Attributes placed on model properties to steer data-form layout. DataFormDisplayOptionsAttribute
 * writes its named arguments into two internal holders, DataFormItemDisplayOptionsData for plain
 * values and DataFormItemDisplayOptionsSettings for nullable layout settings, which
 * GetDisplayOptionData and GetDisplayOptionSettings hand out. DataFormItemPositionAttribute
 * carries row placement.
 */
using System;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    public class DataFormDisplayOptionsAttribute : Attribute {
        /// <summary>
        /// IsVisible starts true, so a property carrying this attribute stays visible unless
        /// IsVisible = false is given.
        /// </summary>
        readonly DataFormItemDisplayOptionsData data = new DataFormItemDisplayOptionsData { IsVisible = true };
        /// <summary>
        /// Every setting starts null, meaning not set. The getters below report a fallback for
        /// unset values while the holder keeps the null, so a reader of the settings can tell an
        /// explicit value from the fallback.
        /// </summary>
        readonly DataFormItemDisplayOptionsSettings settings = new DataFormItemDisplayOptionsSettings();

        public string GroupName { get { return data.GroupName; } set { data.GroupName = value; } }
        public string LabelText { get { return data.LabelText; } set { data.LabelText = value; } }
        /// <summary>
        /// Kept as a file-name string because attribute arguments must be constants. It is turned
        /// into an ImageSource only when the data is requested.
        /// </summary>
        public string LabelIcon { get; set; }
        public string HelpText { get { return data.HelpText; } set { data.HelpText = value; } }
        public bool IsReadOnly { get { return data.IsReadonly; } set { data.IsReadonly = value; } }
        public bool IsVisible { get { return data.IsVisible; } set { data.IsVisible = value; } }
        public bool SkipAutoGenerating { get; set; }
        public bool IsLabelVisible { get { return settings.IsLabelVisible ?? true; } set { settings.IsLabelVisible = value; } }
        public double LabelIndent { get { return settings.LabelIndent ?? 0; } set { settings.LabelIndent = value; } }
        /// <summary>
        /// The width is wrapped as GridLength(value), which is an absolute length, so 120 becomes
        /// 120 absolute units.
        /// </summary>
        public double LabelWidth { get { return settings.LabelWidth?.Value ?? 0; } set { settings.LabelWidth = new GridLength(value); } }
        public double LabelMinWidth { get { return settings.LabelMinWidth ?? 0; } set { settings.LabelMinWidth = value; } }
        /// <summary>
        /// An unset maximum width reads as positive infinity, meaning no upper limit.
        /// </summary>
        public double LabelMaxWidth { get { return settings.LabelMaxWidth ?? double.PositiveInfinity; } set { settings.LabelMaxWidth = value; } }
        public double EditorWidth { get { return settings.EditorWidth?.Value ?? 0; } set { settings.EditorWidth = new DataFormItemLength(value); } }
        public double EditorMinWidth { get { return settings.EditorMinWidth ?? 0; } set { settings.EditorMinWidth = value; } }
        public double EditorMaxWidth { get { return settings.EditorMaxWidth ?? double.PositiveInfinity; } set { settings.EditorMaxWidth = value; } }
        public bool ReserveBottomTextLine { get { return settings.ReserveBottomTextLine ?? false; } set { settings.ReserveBottomTextLine = value; } }
        public DataFormLabelPosition LabelPosition { get { return settings.LabelPosition ?? DataFormLabelPosition.Left; } set { settings.LabelPosition = value; } }
        public LayoutAlignment LabelHorizontalAlignment { get { return settings.LabelHorizontalAlignment ?? LayoutAlignment.Start; } set { settings.LabelHorizontalAlignment = value; } }

        internal DataFormItemDisplayOptionsData GetDisplayOptionData() {
            // The icon is rebuilt from LabelIcon on each call, and a null LabelIcon clears it. The
            // same data instance is returned every time, so all callers share it.
            data.LabelIcon = LabelIcon == null ? null : ImageSource.FromFile(LabelIcon);
            return data;
        }
        internal DataFormItemDisplayOptionsSettings GetDisplayOptionSettings() {
            return settings;
        }
    }
    public class DataFormItemPositionAttribute : Attribute {
        /// <summary>
        /// ItemOrderInRow defaults to 0 and RowSpan to 1, so [DataFormItemPosition(2)] yields
        /// RowOrder 2, ItemOrderInRow 0 and RowSpan 1.
        /// </summary>
        public DataFormItemPositionAttribute(int rowOrder, int itemOrderInRow = 0) {
            RowOrder = rowOrder;
            ItemOrderInRow = itemOrderInRow;
        }
        public int RowOrder { get; }
        public int ItemOrderInRow { get; }
        public int RowSpan { get; set; } = 1;
    }
    class DataFormItemDisplayOptionsData {
        public string GroupName { get; set; }
        public string LabelText { get; set; }
        public ImageSource LabelIcon { get; set; }
        public string HelpText { get; set; }
        public bool IsReadonly { get; set; }
        public bool IsVisible { get; set; }
    }
    class DataFormItemDisplayOptionsSettings {
        public bool? IsLabelVisible { get; set; }
        public double? LabelIndent { get; set; }
        public GridLength? LabelWidth { get; set; }
        public double? LabelMinWidth { get; set; }
        public double? LabelMaxWidth { get; set; }
        public DataFormItemLength? EditorWidth { get; set; }
        public double? EditorMinWidth { get; set; }
        public double? EditorMaxWidth { get; set; }
        public bool? ReserveBottomTextLine { get; set; }
        public DataFormLabelPosition? LabelPosition { get; set; }
        public LayoutAlignment? LabelHorizontalAlignment { get; set; }
    }
}
