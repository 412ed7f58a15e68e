/*
 * Describes a form item that edits a bool with a Xamarin.Forms Switch. Alignment and colours are
 * stored as bindable properties and filled from a DataFormSwitchEditorAttribute when one is given.
 * They are applied to the switch in CustomizeEditor instead of through a property mapper.
 * Horizontal alignment defaults to Start and is reported both to the layout, through
 * GetEditorAlignment, and to the switch itself.
 */
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.DataForm.Internal;
using System;
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;
using Switch = Xamarin.Forms.Switch;

namespace DevExpress.XamarinForms.DataForm {
    public class DataFormSwitchItem : DataFormItem {
        public static readonly BindableProperty EditorHorizontalAlignmentProperty;
        public static readonly BindableProperty OnColorProperty;
        public static readonly BindableProperty ThumbColorProperty;

        /// <summary>
        /// EditorHorizontalAlignment gets an explicit default of Start, while the two colour
        /// properties use the registrar's default.
        /// </summary>
        static DataFormSwitchItem() {
            var registrar = BindableRegistrar.New<DataFormSwitchItem>();
            EditorHorizontalAlignmentProperty = registrar.Create(it => it.EditorHorizontalAlignment)
                .WithDefaultValue(LayoutAlignment.Start)
                .AsProperty();
            OnColorProperty = registrar.Create(it => it.OnColor).AsProperty();
            ThumbColorProperty = registrar.Create(it => it.ThumbColor).AsProperty();
        }

        internal override EditorType EditorType { get { return EditorType.Switch; } }
        public LayoutAlignment EditorHorizontalAlignment {
            get { return (LayoutAlignment)GetValue(EditorHorizontalAlignmentProperty); }
            set { SetValue(EditorHorizontalAlignmentProperty, value); }
        }
        public Color OnColor {
            get { return (Color)GetValue(OnColorProperty); }
            set { SetValue(OnColorProperty, value); }
        }
        public Color ThumbColor {
            get { return (Color)GetValue(ThumbColorProperty); }
            set { SetValue(ThumbColorProperty, value); }
        }

        public DataFormSwitchItem() {
        }
        /// <summary>
        /// The attribute's OnColorValue and ThumbColorValue are copied only when the attribute
        /// marks OnColor or ThumbColor as set.
        /// </summary>
        internal DataFormSwitchItem(DataFormSwitchEditorAttribute editorAttribute)
            : base(editorAttribute) {
            if(editorAttribute.IsSet(nameof(EditorHorizontalAlignment))) {
                EditorHorizontalAlignment = editorAttribute.EditorHorizontalAlignment;
            }

            if(editorAttribute.IsSet(nameof(OnColor)))
                OnColor = editorAttribute.OnColorValue;
            if(editorAttribute.IsSet(nameof(ThumbColor)))
                ThumbColor = editorAttribute.ThumbColorValue;
        }

        internal override System.Type GetDefaultPropertyType() {
            return typeof(bool);
        }
        internal override LayoutAlignment GetEditorAlignment() {
            return EditorHorizontalAlignment;
        }
        private protected sealed override VisualElement CreateEditor() {
            return new Switch();
        }

        /// <summary>
        /// HorizontalOptions is built without expansion, so the switch keeps its natural width at
        /// the chosen alignment. Colours are assigned only when set on the item, so an unset colour
        /// leaves the Switch's own default in place rather than overwriting it with the item's
        /// default value.
        /// </summary>
        internal override void CustomizeEditor(VisualElement editor) {
            var switchEditor = (Switch)editor;

            switchEditor.HorizontalOptions = new LayoutOptions(EditorHorizontalAlignment, false);

            if (IsSet(OnColorProperty))
                switchEditor.OnColor = OnColor;
            if(IsSet(ThumbColorProperty))
                switchEditor.ThumbColor = ThumbColor;
        }

        /// <summary>
        /// No mappings are registered, so the switch's settings come only from CustomizeEditor.
        /// </summary>
        internal override IPropertyMapper RegisterMapper(VisualElement editor) {
            return PropertyMapper.Empty;
        }
    }
}
