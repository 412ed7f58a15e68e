/*
 * A time editor on EditBase that holds the value twice, as a nullable DateTime and a nullable
 * TimeSpan. Both are two-way bindable, and nothing in this class keeps them in step. A time change
 * goes through OnTimeChanged, which raises TimeChanged and then runs TimeChangedCommand. A
 * time-icon click comes in through ITimeEditController: HasTimeIconClickedHandler reports whether
 * anything listens, and SendTimeIconClicked runs the handlers, then the command, and returns
 * whether a handler marked the click handled. Adding or removing a click handler reports the
 * change through RaiseIconClickedHandlerChanged. FinishEdit raises the internal RaiseForceChange
 * event.
 */
using DevExpress.XamarinForms.Editors.Themes;
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    [PseudoClass("default")]
    [PseudoClass("plain")]
    [PseudoClass("outlined")]
    [PseudoClass("solid")]
    public class TimeEdit : EditBase, ITimeEditController {
        /// <summary>
        /// This registrar is used only for TimeIcon, which needs a change callback. The other
        /// properties use the static Register or BindingUtils.
        /// </summary>
        static readonly Core.Internal.BindableRegistrar<TimeEdit> builder = Core.Internal.BindableRegistrar.New<TimeEdit>();
        #region Bindable Properties
        #region Time
        /// <summary>
        /// The default is null. The two-way default binding lets a time set in the editor flow back
        /// to a bound source without the binding naming a mode.
        /// </summary>
        public static readonly BindableProperty TimeProperty = Core.Internal.BindableRegistrar<TimeEdit>.Register(x => x.Time)
            .WithDefaultValue(default(DateTime?))
            .WithDefaultBinding(BindingMode.TwoWay)
            .AsProperty();
        #endregion Time
        #region TimeSpan
        /// <summary>
        /// A separate nullable value with its own two-way binding. It is not derived from Time
        /// here.
        /// </summary>
        public static readonly BindableProperty TimeSpanProperty = Core.Internal.BindableRegistrar<TimeEdit>.Register(x => x.TimeSpan)
            .WithDefaultValue(default(TimeSpan?))
            .WithDefaultBinding(BindingMode.TwoWay)
            .AsProperty();
        #endregion TimeSpan
        #region TimeFormatMode
        /// <summary>
        /// The default is Auto, with one-way default binding.
        /// </summary>
        public static readonly BindableProperty TimeFormatModeProperty = Core.Internal.BindableRegistrar<TimeEdit>.Register(x => x.TimeFormatMode)
            .WithDefaultValue(TimeFormatMode.Auto)
            .WithDefaultBinding(BindingMode.OneWay)
            .AsProperty();
        #endregion TimeFormatMode
        #region TimeIcon
        public static readonly BindableProperty TimeIconProperty = builder.Create(t => t.TimeIcon)
            .WithDefaultValue(default(ImageSource))
            .WhenChanged((TimeEdit e, ImageSource o, ImageSource n) => {
                // On replacement, OnIconChanged receives the old and new sources and a handler
                // that reports changes inside the source as IconType.Time.
                e.OnIconChanged(o, n, e.OnTimeIconPropertyChanged);
            })
            .AsProperty();
        #endregion TimeIcon
        #region TimeIconCommand
        public static readonly BindableProperty TimeIconCommandProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<TimeEdit, ICommand>(t => t.TimeIconCommand, default(ICommand));
        #endregion TimeIconCommand
        #region TimeIconCommandParameter
        public static readonly BindableProperty TimeIconCommandParameterProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<TimeEdit, object>(t => t.TimeIconCommandParameter, default(object));
        #endregion TimeIconCommandParameter
        #region TimeChangedCommand
        /// <summary>
        /// Registered with no explicit default and no binding mode. The same applies to the
        /// parameter below.
        /// </summary>
        public static readonly BindableProperty TimeChangedCommandProperty = Core.Internal.BindableRegistrar<TimeEdit>.Register(t => t.TimeChangedCommand)
            .AsProperty();
        #endregion TimeChangedCommand
        #region TimeChangedCommandParameter
        public static readonly BindableProperty TimeChangedCommandParameterProperty = Core.Internal.BindableRegistrar<TimeEdit>.Register(t => t.TimeChangedCommandParameter)
            .AsProperty();
        #endregion TimeChangedCommandParameter  
        #region IsTimeIconVisible
        public static readonly BindableProperty IsTimeIconVisibleProperty = Core.Internal.BindableRegistrar<TimeEdit>.Register(x => x.IsTimeIconVisible)
            .WithDefaultValue(true)
            .WithDefaultBinding(BindingMode.OneWay)
            .AsProperty();
        #endregion IsTimeIconVisible
        #region IsPickerShown
        /// <summary>
        /// The default is false. No default binding mode is set here.
        /// </summary>
        public static readonly BindableProperty IsPickerShownProperty = Core.Internal.BindableRegistrar<TimeEdit>.Register(x => x.IsPickerShown)
            .WithDefaultValue(false)
            .AsProperty();
        #endregion IsPickerShown
        #region TimeIconColor
        public static readonly BindableProperty TimeIconColorProperty = Core.Internal.BindableRegistrar<TimeEdit>.Register(x => x.TimeIconColor)
            .WithDefaultValue(new Color(double.NaN))
            .AsProperty();
        #endregion TimeIconColor
        #region Format
        /// <summary>
        /// An internal string with a null default.
        /// </summary>
        internal static readonly BindableProperty FormatProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<TimeEdit, string>(t => t.Format, default(string));
        #endregion Format
        #region SetTimeOnShowDialog
        /// <summary>
        /// An internal flag with a default of true and one-way default binding.
        /// </summary>
        internal static readonly BindableProperty SetTimeOnShowDialogProperty = Core.Internal.BindableRegistrar<TimeEdit>.Register(x => x.SetTimeOnShowDialog)
            .WithDefaultValue(true)
            .WithDefaultBinding(BindingMode.OneWay)
            .AsProperty();
        #endregion SetTimeOnShowDialog
        #endregion Bindable Properties

        #region Public Properties
        public DateTime? Time {
            get { return (DateTime?)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }
        public TimeSpan? TimeSpan {
            get { return (TimeSpan?)GetValue(TimeSpanProperty); }
            set { SetValue(TimeSpanProperty, value); }
        }
        public TimeFormatMode TimeFormatMode {
            get { return (TimeFormatMode)GetValue(TimeFormatModeProperty); }
            set { SetValue(TimeFormatModeProperty, value); }
        }
        public ImageSource TimeIcon {
            get { return (ImageSource)GetValue(TimeIconProperty); }
            set { SetValue(TimeIconProperty, value); }
        }
        public ICommand TimeIconCommand {
            get { return (ICommand)GetValue(TimeIconCommandProperty); }
            set { SetValue(TimeIconCommandProperty, value); }
        }
        public object TimeIconCommandParameter {
            get { return GetValue(TimeIconCommandParameterProperty); }
            set { SetValue(TimeIconCommandParameterProperty, value); }
        }
        public ICommand TimeChangedCommand {
            get { return (ICommand)GetValue(TimeChangedCommandProperty); }
            set { SetValue(TimeChangedCommandProperty, value); }
        }
        public object TimeChangedCommandParameter {
            get { return GetValue(TimeChangedCommandParameterProperty); }
            set { SetValue(TimeChangedCommandParameterProperty, value); }
        }
        public bool IsTimeIconVisible {
            get { return (bool)GetValue(IsTimeIconVisibleProperty); }
            set { SetValue(IsTimeIconVisibleProperty, value); }
        }
        public bool IsPickerShown {
            get { return (bool)GetValue(IsPickerShownProperty); }
            set { SetValue(IsPickerShownProperty, value); }
        }
        public Color TimeIconColor {
            get { return (Color)GetValue(TimeIconColorProperty); }
            set { SetValue(TimeIconColorProperty, value); }
        }
        #endregion Public Properties
        #region Internal Properties
        internal string Format {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }
        internal bool SetTimeOnShowDialog {
            get { return (bool)GetValue(SetTimeOnShowDialogProperty); }
            set { SetValue(SetTimeOnShowDialogProperty, value); }
        }
        #endregion Internal Properties
        /// <summary>
        /// TimeChanged fires before the command, and the command runs whether or not the event has
        /// subscribers. An override that skips the base call loses both.
        /// </summary>
        protected internal virtual void OnTimeChanged() {
            TimeChanged?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(TimeChangedCommand, TimeChangedCommandParameter);
        }
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // The time icon source gets the editor's new binding context after the base update.
            // The source may be null.
            SetInheritedContext(TimeIcon);
        }
        protected override EditBaseStyle CreateDefaultThemeStyle() {
            return new TimeEditStyle(this);
        }
        /// <summary>
        /// Raised only by FinishEdit in this class.
        /// </summary>
        internal event EventHandler RaiseForceChange;
        #region ITimeEditController
        bool ITimeEditController.HasTimeIconClickedHandler {
            // Either a TimeIconClicked subscriber or a non-null TimeIconCommand makes this true. A
            // command parameter alone does not.
            get { return timeIconClicked != null || TimeIconCommand != null; }
        }
        bool ITimeEditController.SendTimeIconClicked() {
            // Handled starts as false, and a subscriber may set it to true.
            HandledEventArgs eventArgs = new HandledEventArgs(false);
            timeIconClicked?.Invoke(this, eventArgs);
            // The command runs even if a handler already set Handled. For example, with a handler
            // that sets Handled and a command, both run and the result is true. With only a
            // command, it runs and the result is false.
            ExecuteCommand(TimeIconCommand, TimeIconCommandParameter);
            // The result reflects only the event handlers, never the command.
            return eventArgs.Handled;
        }
        #endregion

        /// <summary>
        /// The backing delegate behind the custom accessors, so each add and each remove can be
        /// reported.
        /// </summary>
        HandledEventHandler timeIconClicked;
        public event HandledEventHandler TimeIconClicked {
            add {
                timeIconClicked += value;
                // Reporting after every add lets HasTimeIconClickedHandler be read again with the
                // new subscriber counted.
                RaiseIconClickedHandlerChanged(IconType.Time);
            }
            remove {
                // Removing a handler that was never added leaves the delegate unchanged but still
                // reports a change.
                timeIconClicked -= value;
                RaiseIconClickedHandlerChanged(IconType.Time);
            }
        }
        public event EventHandler TimeChanged;
        TimeEditStyle defaultThemeStyle;
        internal new TimeEditStyle DefaultThemeStyle => defaultThemeStyle ??= (TimeEditStyle)base.DefaultThemeStyle;
        internal override void FinishEdit() {
            // A new EventArgs is raised each time. With no subscribers, nothing happens.
            RaiseForceChange?.Invoke(this, new EventArgs());
        }
        void OnTimeIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Forwards only the property name, tagged IconType.Time.
            RaiseIconPropertyChanged(IconType.Time, e.PropertyName);
        }
    }
}
