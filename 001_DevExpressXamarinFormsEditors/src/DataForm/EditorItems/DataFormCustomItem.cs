/*
 * Lets a data form item use a view supplied from outside as its editor instead of building a
 * control. Setting EditorView reparents the views. CreateEditor and InnerEditor both hand back
 * that same instance. RegisterMapper returns an empty mapper, so none of the item's properties are
 * pushed onto the view.
 */
namespace DevExpress.XamarinForms.DataForm {
    using DevExpress.XamarinForms.DataForm.Internal;
    using DevExpress.XamarinForms.Core.Internal;
    using Xamarin.Forms;


    [ContentProperty("EditorView")]
    public class DataFormCustomItem:
        DataFormItem
    {

        public static readonly BindableProperty EditorViewProperty =
            BindingUtils.Instance.CreateBindableProperty<DataFormCustomItem, View>(p => p.EditorView, null,
                defaultBindingMode: BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) => {
                    var item = (DataFormCustomItem)bindable;
                    if(oldValue != null) {
                        if(oldValue is Element)
                            ((Element)oldValue).Parent = null;
                    }
                    if(newValue != null) {
                        if(newValue is Element)
                            ((Element)newValue).Parent = item;
                    }
                });
        public View EditorView {
            get => (View)GetValue(EditorViewProperty);
            set => SetValue(EditorViewProperty, value);
        }


        public static readonly BindableProperty EditorValueProperty =
           BindingUtils.Instance.CreateBindableProperty<DataFormCustomItem, object>(p => p.EditorValue, null,
               defaultBindingMode: BindingMode.OneWay);
        public object EditorValue {
            get => GetValue(EditorValueProperty);
            set => SetValue(EditorValueProperty, value);
        }

        internal override EditorType EditorType => EditorType.Custom;
        internal override VisualElement InnerEditor => EditorView;

        internal override System.Type GetDefaultPropertyType() => null;

        /// <summary>
        /// Sealed, and it returns the stored view itself, so the editor and EditorView are always
        /// the same object; this is null when no view was set.
        /// </summary>
        private protected sealed override VisualElement CreateEditor() => EditorView;
        private protected override void ResetEditor() {
        }
        internal override IPropertyMapper RegisterMapper(VisualElement editor) => PropertyMapper.Empty;
    }
}
