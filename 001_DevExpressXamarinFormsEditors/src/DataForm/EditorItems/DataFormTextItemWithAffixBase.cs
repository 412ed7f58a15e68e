using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    /// <summary>
    /// A base class for the <see cref="DataFormTextItem"/> class.
    /// Is intended to simplify the implementation of the data form item that represents a textual <see cref="Editors.EditBase"/> view and contains prefix/suffix.
    /// </summary>
    /// <seealso cref="DataFormTextItem"/>
    public abstract class DataFormTextItemWithAffixBase : DataFormTextItemBase {
        /// <summary>
        /// Identifies the <see cref="Suffix"/> dependency property.
        /// </summary>
        public static readonly BindableProperty SuffixProperty = BindingUtils.Instance.CreateBindableProperty<DataFormTextItem, string>(p => p.Suffix, null);
        /// <summary>
        /// Identifies the <see cref="Prefix"/> dependency property.
        /// </summary>
        public static readonly BindableProperty PrefixProperty = BindingUtils.Instance.CreateBindableProperty<DataFormTextItem, string>(p => p.Prefix, null);

        /// <summary>
        /// Gets or sets a static text that follows a text value and is not a part of that value.
        /// </summary>
        public string Suffix {
            // Returns null until a suffix is assigned, because the property is registered with a
            // null default.
            get { return (string)GetValue(SuffixProperty); }
            set { SetValue(SuffixProperty, value); }
        }
        /// <summary>
        /// Gets or sets a static text that precedes a text value and is not a part of that value.
        /// </summary>
        public string Prefix {
            get { return (string)GetValue(PrefixProperty); }
            set { SetValue(PrefixProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormTextItemWithAffixBase"/> class.
        /// </summary>
        protected DataFormTextItemWithAffixBase() { }
        /// <summary>
        /// Runs after the base constructor has copied the label, placeholder and keyboard values.
        /// Only the affixes set on the attribute are copied, so unset ones stay null and are not
        /// marked as set on the item.
        /// </summary>
        internal DataFormTextItemWithAffixBase(DataFormTextEditorWithAffixAttributeBase editorAttribute) : base(editorAttribute) {
            if(editorAttribute.IsSet(nameof(DataFormTextEditorWithAffixAttributeBase.Suffix))) {
                Suffix = editorAttribute.Suffix;
            }
            if(editorAttribute.IsSet(nameof(DataFormTextEditorWithAffixAttributeBase.Prefix))) {
                Prefix = editorAttribute.Prefix;
            }
        }       
    }
}
