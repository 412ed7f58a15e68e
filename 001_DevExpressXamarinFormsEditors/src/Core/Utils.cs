/*
 * Provides property reads by name through reflection, a reentrancy counter that suppresses nested
 * actions, a list view over any IEnumerable with item-type detection and lookup by value, and a
 * main-thread dispatch helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Core.Utils.Internal {
    public static class ReflectionUtils {
        public static object GetPropertyValue(object obj, string propertyName) {
            object value;
            if(!TryGetPropertyValue(obj, propertyName, out value))
                throw new ArgumentException(propertyName);
            return value;
        }
        public static bool TryGetPropertyValue(object obj, string propertyName, out object value) {
            PropertyAccessor accessor = obj == null ? null : PropertyAccessor.Create(obj.GetType(), propertyName, null);
            value = accessor?.GetValue(obj);
            return accessor != null;
        }
    }
    public class Locker {
        int lockCount;
        public bool IsLocked => lockCount > 0;
        /// <summary>
        /// The counter is decremented in finally, so an exception from the action never leaves the
        /// locker locked. Nesting is allowed, and IsLocked stays true until the outermost call
        /// returns.
        /// </summary>
        public void DoLockedAction(Action action) {
            lockCount++;
            try {
                action();
            } finally {
                lockCount--;
            }
        }
        /// <summary>
        /// Guards against reentry: if the action indirectly calls back here while it is running,
        /// that inner call is skipped.
        /// </summary>
        public void DoLockedActionIfNotLocked(Action action) {
            if(!IsLocked)
                DoLockedAction(action);
        }
        public void DoIfNotLocked(Action action) {
            if(!IsLocked)
                action();
        }
    }
}

namespace DevExpress.XamarinForms.Core.Utils {
    using DevExpress.XamarinForms.Core.Utils.Internal;

    public class CollectionWrapper {
        IList list = new object[0];
        IEnumerable collection;
        public IEnumerable Collection {
            get { return collection; }
            set {
                collection = value;
                // An IList is used as is; any other sequence is copied once, so later changes to
                // it are not seen until Collection is set again. A null value becomes an empty
                // list.
                list = value as IList ?? value?.Cast<object>().ToList() ?? (IList)new object[0];
                // ItemType comes from the first IEnumerable<> interface found, so a City[] gives
                // City; otherwise it falls back to object.
                Type enumerable = value?.GetType().GetInterfaces().FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
                ItemType = enumerable?.GetGenericArguments()[0] ?? typeof(object);
            }
        }
        public Type ItemType { get; private set; } = typeof(object);
        public int Count => list.Count;
        public object this[int index] => list[index];
        public int IndexOf(object item) {
            return list.IndexOf(item);
        }
        public object ItemByValue(string valueMember, object value) {
            foreach(object item in list) {
                object itemValue;
                // A linear scan that returns the first match. object.Equals compares boxed values,
                // so a value of int 3 matches an item whose property holds int 3 but not one
                // holding long 3.
                if(ReflectionUtils.TryGetPropertyValue(item, valueMember, out itemValue) && Equals(itemValue, value))
                    return item;
            }
            return null;
        }
    }
}

namespace DevExpress.XamarinForms.Core.Native {
    public static class ThreadUtils {
        public static void RunSafe(Action action) {
            // Off the main thread the action is queued and this method returns before it runs; on
            // the main thread the action runs synchronously.
            if(Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }
    }
}
