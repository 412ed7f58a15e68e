/*
 * Defines a date editor control whose state lives in bindable properties, most of them two-way, so
 * a view model can both drive and observe it. A change to Date, whether from code or a binding,
 * raises DateChanged and then runs DateChangedCommand. Clicks on the date icon go through the
 * IDateEditController interface. The control tells its base class whenever click handlers are
 * added or removed, and a view can ask whether anyone is listening and then deliver a click that
 * handlers may mark as handled. Ending an edit is passed on as the internal RaiseForceChange
 * event, and the theme style is cached the first time it is used.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.ComponentModel;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Editors.Themes;

namespace DevExpress.XamarinForms.Editors {
    public class DateEdit : EditBase, IDateEditController {
        static readonly BindableRegistrar<DateEdit> builder = BindableRegistrar.New<DateEdit>();
        /// <summary>
        /// Null is the default and means no date is chosen. Every change, including one pushed in
        /// by a binding, goes through OnDateChanged.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableRegistrar<DateEdit>.Register(x => x.Date).WithDefaultValue(default(DateTime?)).WithDefaultBinding(BindingMode.TwoWay).WhenChanged(t => t.OnDateChanged()).AsProperty();
        public static readonly BindableProperty MinDateProperty = BindableRegistrar<DateEdit>.Register(x => x.MinDate).WithDefaultValue(DateTime.MinValue).WithDefaultBinding(BindingMode.TwoWay).AsProperty();
        public static readonly BindableProperty MaxDateProperty = BindableRegistrar<DateEdit>.Register(x => x.MaxDate).WithDefaultValue(DateTime.MaxValue).WithDefaultBinding(BindingMode.TwoWay).AsProperty();
        /// <summary>
        /// "D" is the .NET standard long date format specifier.
        /// </summary>
        public static readonly BindableProperty DisplayFormatProperty = BindableRegistrar<DateEdit>.Register(x => x.DisplayFormat).WithDefaultValue("D").WithDefaultBinding(BindingMode.TwoWay).AsProperty();
        /// <summary>
        /// Swapping the icon passes the old and new sources to the base OnIconChanged with
        /// OnDateIconPropertyChanged as the callback. Later property changes on the image source
        /// then reach the base class tagged as the date icon.
        /// </summary>
        public static readonly BindableProperty DateIconProperty = builder.Create(t => t.DateIcon).WithDefaultValue((ImageSource)null).WhenChanged((DateEdit e, ImageSource o, ImageSource n) => e.OnIconChanged(o, n, e.OnDateIconPropertyChanged)).AsProperty();
        public static readonly BindableProperty DateIconCommandProperty = BindingUtils.Instance.CreateBindableProperty<DateEdit, ICommand>(t => t.DateIconCommand);
        public static readonly BindableProperty DateIconCommandParameterProperty = BindingUtils.Instance.CreateBindableProperty<DateEdit, object>(t => t.DateIconCommandParameter);
        public static readonly BindableProperty DateChangedCommandProperty = BindableRegistrar<DateEdit>.Register(t => t.DateChangedCommand).AsProperty();
        public static readonly BindableProperty DateChangedCommandParameterProperty = BindableRegistrar<DateEdit>.Register(t => t.DateChangedCommandParameter).AsProperty();
        public static readonly BindableProperty IsDateIconVisibleProperty = BindableRegistrar<DateEdit>.Register(x => x.IsDateIconVisible).WithDefaultValue(true).WithDefaultBinding(BindingMode.OneWay).AsProperty();
        public static readonly BindableProperty IsPickerShownProperty = BindableRegistrar<DateEdit>.Register(x => x.IsPickerShown).WithDefaultValue(false).AsProperty();
        public static readonly BindableProperty DateIconColorProperty = BindableRegistrar<DateEdit>.Register(x => x.DateIconColor).WithDefaultValue(new Color(Double.NaN)).AsProperty();
        public static readonly BindableProperty AutofillContentTypeProperty = builder.Create(it => it.AutofillContentType).WithDefaultValue(DateAutofillContentType.None).AsProperty();
        internal static readonly BindableProperty SetDateOnShowDialogProperty = BindableRegistrar<DateEdit>.Register(x => x.SetDateOnShowDialog).WithDefaultValue(true).WithDefaultBinding(BindingMode.OneWay).AsProperty();
        public DateTime? Date { get { return (DateTime?)GetValue(DateProperty); } set { SetValue(DateProperty, value); } }
        public DateTime MinDate { get { return (DateTime)GetValue(MinDateProperty); } set { SetValue(MinDateProperty, value); } }
        public DateTime MaxDate { get { return (DateTime)GetValue(MaxDateProperty); } set { SetValue(MaxDateProperty, value); } }
        public string DisplayFormat { get { return (string)GetValue(DisplayFormatProperty); } set { SetValue(DisplayFormatProperty, value); } }
        public ImageSource DateIcon { get { return (ImageSource)GetValue(DateIconProperty); } set { SetValue(DateIconProperty, value); } }
        public ICommand DateIconCommand {
            get { return (ICommand)GetValue(DateIconCommandProperty); }
            set { SetValue(DateIconCommandProperty, value); }
        }
        public object DateIconCommandParameter {
            get { return GetValue(DateIconCommandParameterProperty); }
            set { SetValue(DateIconCommandParameterProperty, value); }
        }
        public ICommand DateChangedCommand {
            get { return (ICommand)GetValue(DateChangedCommandProperty); }
            set { SetValue(DateChangedCommandProperty, value); }
        }
        public object DateChangedCommandParameter {
            get { return GetValue(DateChangedCommandParameterProperty); }
            set { SetValue(DateChangedCommandParameterProperty, value); }
        }
        public bool IsDateIconVisible { get { return (bool)GetValue(IsDateIconVisibleProperty); } set { SetValue(IsDateIconVisibleProperty, value); } }
        public bool IsPickerShown { get { return (bool)GetValue(IsPickerShownProperty); } set { SetValue(IsPickerShownProperty, value); } }
        public Color DateIconColor { get { return (Color)GetValue(DateIconColorProperty); } set { SetValue(DateIconColorProperty, value); } }
        public DateAutofillContentType AutofillContentType { get { return (DateAutofillContentType)GetValue(AutofillContentTypeProperty); } set { SetValue(AutofillContentTypeProperty, value); } }
        internal bool SetDateOnShowDialog { get { return (bool)GetValue(SetDateOnShowDialogProperty); } set { SetValue(SetDateOnShowDialogProperty, value); } }
        public event EventHandler DateChanged;
        /// <summary>
        /// The custom accessors notify the base class after every subscribe and unsubscribe, so
        /// anything that depends on HasDateIconClickedHandler can react when the first handler
        /// arrives or the last one leaves.
        /// </summary>
        public event HandledEventHandler DateIconClicked {
            add {
                this.dateIconClicked += value;
                RaiseIconClickedHandlerChanged(IconType.Date);
            }
            remove {
                this.dateIconClicked -= value;
                RaiseIconClickedHandlerChanged(IconType.Date);
            }
        }
        /// <summary>
        /// This is the backing delegate for DateIconClicked; it is null when nobody is subscribed,
        /// and HasDateIconClickedHandler relies on that.
        /// </summary>
        HandledEventHandler dateIconClicked;

        DateEditStyle defaultThemeStyle;
        /// <summary>
        /// The value is cached after the first read; the cast expects the base style to be the
        /// DateEditStyle that CreateDefaultThemeStyle builds.
        /// </summary>
        internal DateEditStyle DefaultThemeStyle { get { return defaultThemeStyle ?? (defaultThemeStyle = (DateEditStyle)base.DefaultThemeStyle); } }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // Hands the current context on to the DateIcon source each time the editor's binding
            // context changes.
            SetInheritedContext(DateIcon);
        }
        /// <summary>
        /// The event fires before the command, so event handlers see the new Date first. Both run
        /// on every change, including a change back to null.
        /// </summary>
        protected virtual void OnDateChanged() {
            DateChanged?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(DateChangedCommand, DateChangedCommandParameter);
        }
        protected override EditBaseStyle CreateDefaultThemeStyle() {
            return new DateEditStyle(this);
        }
        internal event EventHandler RaiseForceChange;
        /// <summary>
        /// This is true when either a DateIconClicked subscriber or a DateIconCommand exists; a
        /// command with no subscribers still counts.
        /// </summary>
        bool IDateEditController.HasDateIconClickedHandler { get { return dateIconClicked != null || DateIconCommand != null; } }
        /// <summary>
        /// Handlers receive a HandledEventArgs that starts at false. The command runs whatever they
        /// set, and only the handlers' Handled flag is returned, so a command on its own yields
        /// false.
        /// </summary>
        bool IDateEditController.SendDateIconClicked() {
            var e = new HandledEventArgs(false);
            dateIconClicked?.Invoke(this, e);
            ExecuteCommand(DateIconCommand, DateIconCommandParameter);
            return e.Handled;
        }
        /// <summary>
        /// Finishing an edit here only raises RaiseForceChange; committing any pending input is
        /// left to its subscribers.
        /// </summary>
        internal override void FinishEdit() {
            RaiseForceChange?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Forwards property changes raised by the date icon's image source to the base class under
        /// IconType.Date.
        /// </summary>
        void OnDateIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.Date, e.PropertyName);
        }
    }
}
