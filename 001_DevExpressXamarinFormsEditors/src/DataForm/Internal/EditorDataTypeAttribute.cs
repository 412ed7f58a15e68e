/*
 * Base attribute for fields and properties that fixes an editor type and lets subclasses build the
 * matching DataFormItem. It also records which of its own properties were assigned, so later code
 * can tell an explicit value from an untouched default through IsSet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace DevExpress.XamarinForms.DataForm.Internal {
    [SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public abstract class EditorDataTypeAttribute : Attribute {
        string automationId;

        /// <summary>
        /// Holds the names passed to OnPropertySet, so only properties whose setter called it can
        /// ever report as set.
        /// </summary>
        private HashSet<string> PropertiesWereSet { get; } = new HashSet<string>();

        internal EditorDataTypeAttribute(EditorType editorType) {
            EditorType = editorType;
        }

        internal bool IsSet(string propertyName) {
           return PropertiesWereSet.Contains(propertyName);
        }

        internal abstract DataFormItem CreateItem();

        internal EditorType EditorType { get; }

        public string AutomationId {
            get { return automationId; }
            set {
                automationId = value;
                OnPropertySet();
            }
        }
        /// <summary>
        /// CallerMemberName fills in the calling property, so AutomationId's setter records
        /// "AutomationId". Null or empty names are ignored, and a repeated set is stored once.
        /// </summary>
        protected void OnPropertySet([CallerMemberName] string propertyName = null) {
            if(!string.IsNullOrEmpty(propertyName)) {
                if(!PropertiesWereSet.Contains(propertyName)) {
                    PropertiesWereSet.Add(propertyName);
                }
            }
        }
    }
}
