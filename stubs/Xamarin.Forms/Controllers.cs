// Stand-in for Xamarin.Forms (not served): the controller interfaces renderers use, visual states, Internals helpers.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Xamarin.Forms
{
    public partial interface IElementController { }

    public abstract partial class Element : IElementController { }

    public partial interface IButtonController : IElementController
    {
        void SendClicked();
        void SendPressed();
        void SendReleased();
    }

    public partial class VisualElement
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsNativeStateConsistent { get; set; } = true;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsPlatformEnabled { get; set; }

        protected internal virtual void ChangeVisualState()
        {
            if (!IsEnabled)
                VisualStateManager.GoToState(this, VisualStateManager.CommonStates.Disabled);
            else if (IsFocused)
                VisualStateManager.GoToState(this, VisualStateManager.CommonStates.Focused);
            else
                VisualStateManager.GoToState(this, VisualStateManager.CommonStates.Normal);
        }
    }

    public static partial class VisualStateManager
    {
        public partial class CommonStates
        {
            public const string Normal = "Normal";
            public const string Disabled = "Disabled";
            public const string Focused = "Focused";
            public const string Selected = "Selected";
        }

        /// <summary>
        /// Always returns true and changes nothing in this stub, unlike Xamarin.Forms, which
        /// applies the named state from the element's visual state groups and returns false when it
        /// finds none.
        /// </summary>
        public static bool GoToState(VisualElement visualElement, string name)
        {
            return true;
        }
    }
}

namespace Xamarin.Forms.Internals
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static partial class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration)
                action(item);
        }
    }
}
