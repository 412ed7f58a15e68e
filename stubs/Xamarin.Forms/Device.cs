// Stand-in for Xamarin.Forms (not served): Device (real timers; actions for the main thread wait in a queue
// until the host's main loop calls Device.RunQueuedActions()), DependencyService and Command.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public static partial class Device
    {
        public static bool IsInvokeRequired => false;

        static readonly ConcurrentQueue<Action> s_mainThreadActions = new ConcurrentQueue<Action>();

        /// <summary>Queues the action for the main thread; it runs after the caller has gone on.</summary>
        public static void BeginInvokeOnMainThread(Action action) => s_mainThreadActions.Enqueue(action);

        /// <summary>The host's main loop: runs the actions queued for the main thread, in order.</summary>
        public static void RunQueuedActions()
        {
            while (s_mainThreadActions.TryDequeue(out Action action))
                action();
        }

        /// <summary>Calls callback every interval on a System.Threading.Timer (a pool thread) until it returns false.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                bool again = callback();
                if (again)
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public static partial class Styles
        {
            public const string SubtitleStyleKey = "SubtitleStyle";

            // the platform's own resources, looked up after the application's
            internal static readonly ResourceDictionary SystemResources = new ResourceDictionary
            {
                { SubtitleStyleKey, LabelStyle(NamedSize.Subtitle) },
            };

            static Style LabelStyle(NamedSize size)
                => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = GetNamedSize(size, typeof(Label)) } } };
        }
    }

    public static partial class DependencyService
    {
        /// <summary>The registered implementation of T, or null: no platform service is registered here.</summary>
        public static T Get<T>() where T : class => null;
    }

    public partial class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action execute) : this(execute == null ? null : (Action<object>)(o => execute())) { }

        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute)
        {
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public Command(Action execute, Func<bool> canExecute)
            : this(execute == null ? null : (Action<object>)(o => execute()), canExecute == null ? null : (Func<object, bool>)(o => canExecute())) { }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
