using System;
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.Editors;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    /// <summary>
    /// Represents the <see cref="TimeEdit"/> view within a <see cref="DataFormView"/> item.
    /// </summary>
    public class DataFormTimeItem : DataFormTextItemBase {
        internal override EditorType EditorType => EditorType.Time;
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormTimeItem"/> class.
        /// </summary>
        public DataFormTimeItem() { }
        /// <summary>
        /// DisplayFormat is copied only when the attribute marks it as set, so the "t" default
        /// stays otherwise.
        /// </summary>
        internal DataFormTimeItem(DataFormTimeEditorAttribute editorAttribute) : base(editorAttribute) {
            if(editorAttribute.IsSet(nameof(DataFormTimeEditorAttribute.DisplayFormat))) {
                DisplayFormat = editorAttribute.DisplayFormat;
            }
        }

        /// <summary>
        /// Gets the display text for the specified value. A time span is shown as a time of the current day.
        /// </summary>
        /// <param name="newValue">The value to be displayed.</param>
        /// <returns>The text that represents the value.</returns>
        public override string GetDisplayText(object newValue) {
            // The "t" format is a DateTime pattern that TimeSpan formatting does not accept, so
            // the span becomes a time of today. For example, 14:30 becomes today at 14:30, and
            // 25:00 rolls into tomorrow and shows as 1:00.
            if(newValue is TimeSpan timeSpan) {
                return base.GetDisplayText(DateTime.Today.Add(timeSpan));
            }
            // Non-TimeSpan values, including DateTime and null, are formatted by the base item
            // unchanged.
            return base.GetDisplayText(newValue);
        }

        /// <summary>
        /// Gets the default display format of the current <see cref="DataFormTimeItem"/>.
        /// </summary>
        protected override string DefaultDisplayFormat => "t";

        /// <summary>
        /// Applies the display format to the underlying editor.
        /// </summary>
        /// <param name="editor">An <see cref="Xamarin.Forms.VisualElement"/> object that represents the underlying editor of the <see cref="DataFormItem"/>.</param>
        /// <param name="displayFormat">A string that specifies the display format of the current <see cref="DataFormTimeItem"/>.</param>
        protected override void ApplyDisplayFormat(VisualElement editor, string displayFormat) {
            (editor as TimeEdit).Format = displayFormat;
        }

        /// <summary>
        /// Properties without an explicit type are treated as TimeSpan, matching GetDisplayText.
        /// </summary>
        internal override Type GetDefaultPropertyType() {
            return typeof(TimeSpan);
        }

        private protected sealed override VisualElement CreateEditor() {
            return new TimeEdit();
        }

        internal override IPropertyMapper RegisterMapper(VisualElement editor) {
            IPropertyMapper<TimeEdit> mapper = PropertyMapper.Create<DataFormTimeItem, TimeEdit>(this, (TimeEdit)editor);
            // Only the placeholder is mapped; the format is applied through ApplyDisplayFormat.
            mapper.RegisterMapping(DataFormTextItemBase.PlaceholderProperty, (timeEdit, value) => timeEdit.PlaceholderText = value);
            return mapper;
        }
    }
}
