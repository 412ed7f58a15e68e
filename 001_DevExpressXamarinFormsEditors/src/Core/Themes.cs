/*
 * Applies named themes to elements through style lookup by type name. ThemeLoader registers a
 * resource-dictionary type as a theme component, and CreateTheme merges the dictionary matching
 * the current ThemeName from each component's namespace into one cached ResourceDictionary. Apply
 * copies onto the element the style setters keyed by each class name in its hierarchy. Initialize
 * applies the theme once and remembers the element weakly, so a later ThemeName change re-applies
 * the new theme to elements still alive; registration, cache rebuilds and re-application run under
 * syncRoot.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DevExpress.XamarinForms.Core.Themes {
    public static class ThemeManager {
        static readonly object syncRoot = new object();
        static readonly List<Type> themeComponents = new List<Type>();
        /// <summary>
        /// Weak references let registered elements be garbage-collected, and dead entries are
        /// pruned whenever the theme changes.
        /// </summary>
        static readonly List<WeakReference<Element>> elements = new List<WeakReference<Element>>();
        static string themeName = "Light";
        static ResourceDictionary theme;

        public static string ThemeName {
            get { return themeName; }
            set {
                lock(syncRoot) {
                    if(themeName == value)
                        return;
                    themeName = value;
                    // Clearing the cache makes the next Theme access rebuild it from the new name.
                    theme = null;
                    elements.RemoveAll(it => !it.TryGetTarget(out _));
                    foreach(WeakReference<Element> reference in elements.ToArray()) {
                        if(reference.TryGetTarget(out Element element))
                            Apply(element);
                    }
                }
            }
        }
        public static void Initialize(Element element) {
            lock(syncRoot) {
                elements.Add(new WeakReference<Element>(element));
                Apply(element);
            }
        }
        internal static void AddThemeComponent(Type component) {
            lock(syncRoot) {
                if(themeComponents.Contains(component))
                    return;
                themeComponents.Add(component);
                theme = null;
            }
        }
        static ResourceDictionary Theme => theme ?? (theme = CreateTheme());
        static ResourceDictionary CreateTheme() {
            var result = new ResourceDictionary();
            foreach(Type component in themeComponents) {
                // The theme class is found by naming convention: component namespace plus theme
                // name plus "Theme". A component in namespace N with ThemeName Dark looks for
                // N.DarkTheme, and a component without such a class contributes nothing.
                Type themeType = component.Assembly.GetType(component.Namespace + "." + themeName + "Theme");
                if(themeType != null)
                    result.MergedDictionaries.Add((ResourceDictionary)Activator.CreateInstance(themeType));
            }
            return result;
        }
        static void Apply(Element element) {
            var types = new Stack<Type>();
            // Types are stacked from the element's own class up to, but excluding, Element.
            // Iteration therefore starts at the most basic type, and setters for derived types
            // overwrite those of their bases.
            for(Type type = element.GetType(); type != typeof(Element); type = type.BaseType)
                types.Push(type);
            foreach(Type type in types) {
                if(!Theme.TryGetValue(type.FullName, out object style))
                    continue;
                foreach(Setter setter in ((Style)style).Setters) {
                    object value = setter.Value;
                    // Setter values given as DynamicResource are resolved against the merged theme
                    // when the style is applied.
                    if(value is DynamicResource resource)
                        Theme.TryGetValue(resource.Key, out value);
                    element.SetValue(setter.Property, value);
                }
            }
        }
    }
    public class ThemeLoader<T> where T : ResourceDictionary {
        public static ThemeLoader<T> Instance { get; } = new ThemeLoader<T>();
        public void LoadTheme() {
            ThemeManager.AddThemeComponent(typeof(T));
        }
    }
}

namespace DevExpress.XamarinForms.Editors.Themes {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PseudoClassAttribute : Attribute {
        public PseudoClassAttribute(string name) {
            Name = name;
        }
        public string Name { get; }
    }
}

namespace DevExpress.XamarinForms.Core {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializerAttribute : Attribute {
    }
    public static class Initializer {
        public static void Init() {
        }
    }
}
