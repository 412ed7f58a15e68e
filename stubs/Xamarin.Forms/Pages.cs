// Stand-in for Xamarin.Forms (not served): Application and the pages. What a host reads or drives:
//   Application.Current; app.SendStart()/SendSleep()/SendResume() -> OnStart/OnSleep/OnResume;
//   app.Quit() sets app.IsQuitRequested (nothing else ends the process);
//   page.DisplayAlert(...) raises the static Page.AlertRequested event
//   (Internals.AlertArguments: Title, Message, Accept, Cancel). The alert's Task ends when a handler calls
//   args.SetResult(bool); with no handler subscribed it ends at once with false (as if Cancel was pressed).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public partial class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        [Obsolete("IconProperty is obsolete as of 4.0.0. Please use IconImageSourceProperty instead.")]
        public static readonly BindableProperty IconProperty = IconImageSourceProperty;

        /// <summary>Raised for every DisplayAlert; the handler answers with args.SetResult.</summary>
        public static event EventHandler<AlertArguments> AlertRequested;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }

        [Obsolete("Icon is obsolete as of 4.0.0. Please use IconImageSource instead.")]
        public FileImageSource Icon { get => GetValue(IconImageSourceProperty) as FileImageSource; set => SetValue(IconImageSourceProperty, value); }

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var args = new AlertArguments(title, message, accept, cancel);
            // Alerts go out only through this static event in this stub; Xamarin.Forms sends them
            // through MessagingCenter for the platform to show.
            EventHandler<AlertArguments> handler = AlertRequested;
            if (handler == null)
                args.SetResult(false);
            else
                handler(this, args);
            return args.Result.Task;
        }

        // a container page shows a new child in place of the old one
        internal void ReplaceChild(Element oldPage, Element newPage)
        {
            if (oldPage != null)
                OnChildRemoved(oldPage);
            if (newPage != null)
                OnChildAdded(newPage);
        }
    }

    [ContentProperty("Content")]
    public partial class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ((ContentPage)b).ReplaceChild(o as Element, n as Element));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<Element> LogicalChildrenInternal
        {
            get
            {
                if (Content != null)
                    yield return Content;
            }
        }
    }

    public partial class MasterDetailPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(MasterDetailPage), false);

        Page _master;
        Page _detail;

        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }

        public Page Master
        {
            get => _master;
            set
            {
                // Setting Master or Detail back to null after a page was set is accepted here and
                // just removes the child; Xamarin.Forms throws ArgumentNullException in that case.
                if (_master == value)
                    return;
                if (value != null && value.Title == null)
                    throw new InvalidOperationException("Title property must be set on Master page");
                OnPropertyChanging();
                Page old = _master;
                _master = value;
                ReplaceChild(old, value);
                OnPropertyChanged();
            }
        }

        public Page Detail
        {
            get => _detail;
            set
            {
                if (_detail == value)
                    return;
                OnPropertyChanging();
                Page old = _detail;
                _detail = value;
                ReplaceChild(old, value);
                OnPropertyChanged();
            }
        }

        internal override IEnumerable<Element> LogicalChildrenInternal
        {
            get
            {
                if (_master != null)
                    yield return _master;
                if (_detail != null)
                    yield return _detail;
            }
        }
    }

    public partial class NavigationPage : Page
    {
        readonly List<Page> _stack = new List<Page>();

        public NavigationPage(Page root) { PushAsync(root); }

        public Page CurrentPage => _stack.Count == 0 ? null : _stack[_stack.Count - 1];

        internal override IEnumerable<Element> LogicalChildrenInternal => _stack;

        public Task PushAsync(Page page)
        {
            OnPropertyChanging(nameof(CurrentPage));
            _stack.Add(page);
            OnChildAdded(page);
            OnPropertyChanged(nameof(CurrentPage));
            // Completes at once in this stub, with no animation and no Pushed event, both of which
            // Xamarin.Forms has.
            return Task.CompletedTask;
        }
    }

    public partial class Application : Element
    {
        static Application s_current;
        Page _mainPage;
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Application()
        {
            s_current = this;
        }

        public static Application Current
        {
            get => s_current;
            set => s_current = value;
        }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value)
                    return;
                OnPropertyChanging();
                Page old = _mainPage;
                _mainPage = value;
                if (old != null)
                    OnChildRemoved(old);
                if (value != null)
                    OnChildAdded(value);
                OnPropertyChanged();
            }
        }

        public IDictionary<string, object> Properties => _properties;

        internal override IEnumerable<Element> LogicalChildrenInternal
        {
            get
            {
                if (_mainPage != null)
                    yield return _mainPage;
            }
        }

        /// <summary>Set by Quit(); the host ends the app when it sees it.</summary>
        public bool IsQuitRequested { get; private set; }

        public void Quit()
        {
            IsQuitRequested = true;
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        public void SendStart() => OnStart();
        /// <summary>
        /// Only calls OnSleep in this stub; Xamarin.Forms also saves Properties at this point.
        /// </summary>
        public void SendSleep() => OnSleep();
        /// <summary>
        /// Only calls OnResume in this stub; Xamarin.Forms also makes this application Current
        /// again before calling it.
        /// </summary>
        public void SendResume() => OnResume();
    }
}

namespace Xamarin.Forms.Internals
{
    public partial class AlertArguments
    {
        public AlertArguments(string title, string message, string accept, string cancel)
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
            Result = new TaskCompletionSource<bool>();
        }

        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public TaskCompletionSource<bool> Result { get; }

        public void SetResult(bool result) => Result.TrySetResult(result);
    }
}
