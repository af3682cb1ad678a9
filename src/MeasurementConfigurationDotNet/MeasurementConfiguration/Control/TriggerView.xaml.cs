/*
 * Shows the triggers of one triggered raster, found from MainTrigger, and offers Start and Stop
 * capture commands. Setting MainTrigger detaches the handlers from the old raster, its platform
 * and the domain platform trigger, derives Raster from the new trigger, raises a change for every
 * property and then reattaches the handlers. Each typed trigger property reads the raster's start
 * or stop trigger through GetTriggerByType, and each selection flag compares one of them with
 * MainTrigger. The command enablement is re-queried whenever the raster reports a capture change.
 * Init must be called after construction to set up the duration and sample count editors.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.Common.DataTypes;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Interaction logic for TriggerView.xaml
    /// </summary>
    public partial class TriggerView : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region private members
        /// <summary>
        /// Chooses whether GetTriggerByType reads the raster's StartTrigger or its StopTrigger.
        /// </summary>
        private enum TriggerUsage
        {
            StartTrigger,
            StopTrigger
        }

        private readonly DelegateCommand startCommand;
        private readonly DelegateCommand stopCommand;
        /// <summary>
        /// Backing field, assigned only inside the MainTrigger setter so that Raster and the event
        /// subscriptions stay in step with it.
        /// </summary>
        private ITrigger mainTrigger;

        #endregion
        #region commands
        public System.Windows.Input.ICommand StartCommand
        {
            get { return startCommand; }
        }

        public System.Windows.Input.ICommand StopCommand
        {
            get { return stopCommand; }
        }
        #endregion
        #region public members

        /// <summary>
        /// The main Trigger is the trigger set as "StartTrigger" in the raster config.
        /// </summary>
        public torneTec.Common.MeasurementConfiguration.ITrigger MainTrigger
        {
            get
            {
                return mainTrigger;
            }
            // The order of steps matters: DomainPlatformTrigger and Raster are both computed from
            // mainTrigger, so the handlers must be detached before the field changes and attached
            // again after Raster has been recomputed.
            set
            {
                //Unregister eventhandler
                Raster.UnregisterPropertyChanged(OnRasterPropertyChanged);
                if (Raster != null)
                {
                    Raster.Platform.UnregisterPropertyChanged(OnPlatformPropertyChanged);
                }
                DomainPlatformTrigger.UnregisterPropertyChanged(OnDomainPlatformTriggerPropertyChanged);

                mainTrigger = value;
                // Raster becomes null when the trigger is none of the four raster-bearing kinds,
                // or when its raster is not an ITriggeredRaster.
                Raster = GetRasterFromTrigger(mainTrigger);
                // A null property name tells WPF bindings that all properties changed, so every
                // typed trigger, selection flag and template flag is read again.
                this.RaisePropertyChanged(null);
                // This runs after Raster is set because SimpleConditionView reads
                // DomainPlatformTrigger through the getter passed to it in the constructor.
                this.SimpleCondition.UpdateSimpleConditionControls();
                //Register eventhandler
                DomainPlatformTrigger.RegisterPropertyChanged(OnDomainPlatformTriggerPropertyChanged);
                Raster.RegisterPropertyChanged(OnRasterPropertyChanged);
                if (Raster != null)
                {
                    Raster.Platform.RegisterPropertyChanged(OnPlatformPropertyChanged);
                }
            }
        }



        public IPlatformTrigger PlatformTriggerStart
        {
            get { return GetTriggerByType<IPlatformTrigger>(TriggerUsage.StartTrigger); }
        }

        public IPlatformTrigger PlatformTriggerStop
        {
            get
            {
                // Without a raster, GetTriggerByType returns MainTrigger itself, so this check
                // stops the main trigger from also being reported as the stop trigger.
                if (Raster == null)
                    return null;

                return GetTriggerByType<IPlatformTrigger>(TriggerUsage.StopTrigger);
            }
        }

        public IDomainRasterTrigger DomainRasterTriggerStart
        {
            get { return GetTriggerByType<IDomainRasterTrigger>(TriggerUsage.StartTrigger); }
        }

        public IDomainRasterTrigger DomainRasterTriggerStop
        {
            get
            {
                if (Raster == null)
                    return null;

                return GetTriggerByType<IDomainRasterTrigger>(TriggerUsage.StopTrigger);
            }
        }

        public IDomainPlatformTrigger DomainPlatformTrigger
        {
            get
            {
                var trigger = GetTriggerByType<IDomainPlatformTrigger>(TriggerUsage.StartTrigger);
                //need to exclude a IDomainPlatformTrigger that could also be a IDomainRasterTrigger
                return trigger is IDomainRasterTrigger ? null : trigger;
            }
        }

        /// <summary>
        /// There is no Raster check here, so with no raster this returns MainTrigger when
        /// MainTrigger is an IDurationTrigger.
        /// </summary>
        public IDurationTrigger DurationTrigger
        {
            get { return GetTriggerByType<IDurationTrigger>(TriggerUsage.StopTrigger); }
        }

        public ISampleCountTrigger SampleCountTrigger
        {
            get { return GetTriggerByType<ISampleCountTrigger>(TriggerUsage.StopTrigger); }
        }

        public ITriggeredRaster Raster { get; private set; }

        /// <summary>The simple condition (variable, edge, reference value) of the domain platform trigger.</summary>
        public SimpleConditionView SimpleCondition { get; }

        public bool ShowLegacyRasterTemplate
        {
            get
            {
                return !this.ShowAdvancedRasterTemplate;
            }
        }

        /// <summary>
        /// True when either the start trigger or the stop trigger is a domain raster trigger;
        /// ShowLegacyRasterTemplate is the negation, so exactly one of the two templates is shown.
        /// </summary>
        public bool ShowAdvancedRasterTemplate
        {
            get
            {
                return DomainRasterTriggerStart != null
                       || DomainRasterTriggerStop != null;
            }
        }

        /// <summary>
        /// This is a reference comparison on interfaces, so a null MainTrigger and a null typed
        /// trigger compare equal and the flag reads true.
        /// </summary>
        public bool IsPlatformTriggerStartSelected
        {
            get { return this.MainTrigger == this.PlatformTriggerStart; }
        }

        public bool IsPlatformTriggerStopSelected
        {
            get { return this.MainTrigger == this.PlatformTriggerStop; }
        }

        public bool IsRasterTriggerStartSelected
        {
            get { return this.MainTrigger == this.DomainRasterTriggerStart; }
        }

        public bool IsRasterTriggerStopSelected
        {
            get { return this.MainTrigger == this.DomainRasterTriggerStop; }
        }

        public bool IsDomainPlatformTriggerSelected
        {
            get { return this.MainTrigger == this.DomainPlatformTrigger; }
        }

        public bool IsDurationTriggerSelected
        {
            get { return this.MainTrigger == this.DurationTrigger; }
        }

        public bool IsSampleCountTriggerSelected
        {
            get { return this.MainTrigger == this.SampleCountTrigger; }
        }

        /// <summary>
        /// True only for a non-event raster whose SamplingPeriod is zero or negative; the local
        /// copy lets all three checks see the same raster.
        /// </summary>
        public bool DisplayMinimumSamplingPeriod
        {
            get
            {
                var localFieldRaster = Raster;
                return localFieldRaster != null && (localFieldRaster.SamplingPeriod <= 0) && (localFieldRaster.Type != RasterTypes.Event);
            }
        }
        #endregion

        #region private helper methods
        /// <summary>
        /// The four trigger kinds are tried in order and the first match wins, so a trigger that
        /// implements more than one kind yields the Raster of the earliest kind listed.
        /// </summary>
        private static ITriggeredRaster GetRasterFromTrigger(ITrigger trigger)
        {
            var platformTrigger = trigger as IPlatformTrigger;
            var rasterTrigger = trigger as IDomainRasterTrigger;
            var durationTrigger = trigger as IDurationTrigger;
            var sampleCountTrigger = trigger as ISampleCountTrigger;

            IRaster raster;
            if (platformTrigger != null)
            {
                raster = platformTrigger.Raster;
            }
            else if (rasterTrigger != null)
            {
                raster = rasterTrigger.Raster;
            }
            else if (durationTrigger != null)
            {
                raster = durationTrigger.Raster;
            }
            else if (sampleCountTrigger != null)
            {
                raster = sampleCountTrigger.Raster;
            }
            else
            {
                raster = null;
            }
            return raster as ITriggeredRaster;
        }
        /// <summary>
        /// Start is enabled only when a raster exists, capture is not active and the state is
        /// known, and Stop requires active capture, so the two are never enabled together.
        /// </summary>
        private bool StartCanExecute()
        {
            if(Raster == null)
                return false;
            return !Raster.CaptureActive && Raster.CaptureState != CaptureState.Unknown;
        }

        private void StartExecute()
        {
            if (Raster != null)
                Raster.StartCapture();
        }

        private bool StopCanExecute()
        {
            if (Raster == null)
                return false;
            return Raster.CaptureActive && Raster.CaptureState != CaptureState.Unknown;
        }

        private void StopExecute()
        {
            if (Raster != null)
                Raster.StopCapture();
        }
        #endregion

        #region initialization
        /// <summary>
        /// DataContext is set to the control itself so the XAML binds to these properties.
        /// SimpleConditionView receives lambdas, so it always sees the current
        /// DomainPlatformTrigger and its "Condition" error text, which is empty when there is no
        /// error or the trigger is not an IDataErrorInfo.
        /// </summary>
        public TriggerView()
        {
            this.startCommand = new DelegateCommand(this.StartExecute, this.StartCanExecute);
            this.stopCommand = new DelegateCommand(this.StopExecute, this.StopCanExecute);
            this.SimpleCondition = new SimpleConditionView(() => this.DomainPlatformTrigger, () => (this.DomainPlatformTrigger as IDataErrorInfo)?["Condition"] ?? string.Empty);
            this.DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Both elements' ElementContent must be a TriggerEditor, or the casts throw.
        /// </summary>
        public void Init(IAcquisition acquisition)
        {
            ((TriggerEditor)this.durationTriggerElement.ElementContent).Init(ConfigurationControl.Instance);
            ((TriggerEditor)this.sampleCountTriggerElement.ElementContent).Init(ConfigurationControl.Instance);
        }
        #endregion


        #region property implementation
        /// <summary>
        /// Returns a Trigger by it's usage ("StartTrigger or StopTrigger)
        /// </summary>
        private T GetTriggerByType<T>(TriggerUsage hint)
            where T : class, ITrigger
        {
            // With no raster the hint is ignored and MainTrigger is returned when it is a T.
            // Otherwise the raster's start or stop trigger is cast to T. For example, if the
            // StopTrigger is an IDurationTrigger, DurationTrigger returns it and
            // SampleCountTrigger returns null.
            T trigger = null;
            var raster = Raster;
            if (raster == null)
            {
                trigger = MainTrigger as T;
                return trigger;
            }
            if (hint == TriggerUsage.StartTrigger)
            {
                trigger = raster.StartTrigger as T;
            }
            if (hint == TriggerUsage.StopTrigger)
            {
                trigger = raster.StopTrigger as T;
            }

            return trigger;
        }
        #endregion

        /// <summary>
        /// A new start trigger goes back through the MainTrigger setter, which re-subscribes the
        /// handlers and refreshes everything. A stop trigger change refreshes only the three
        /// stop-side properties. Capture changes re-query both commands.
        /// </summary>
        private void OnRasterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "StartTrigger")
            {
                var raster = sender as ITriggeredRaster;
                if (raster != null)
                {
                    MainTrigger = raster.StartTrigger;
                }
            }
            if (args.PropertyName == "StopTrigger")
            {
                this.RaisePropertyChanged("DurationTrigger");
                this.RaisePropertyChanged("SampleCountTrigger");
                this.RaisePropertyChanged("PlatformTriggerStop");
            }
            if (args.PropertyName == "CaptureActive" || args.PropertyName == "CaptureState")
            {
                startCommand.RaiseCanExecuteChanged();
                stopCommand.RaiseCanExecuteChanged();
            }
        }

        private void OnDomainPlatformTriggerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Condition")
            {
                this.SimpleCondition.UpdateSimpleConditionControls();
            }
        }

        /// <summary>
        /// The context menu is shown only when the list's selected item implements
        /// IContextMenuCreator.
        /// </summary>
        private void OnContextMenuOpeningDefines(object sender, ContextMenuEventArgs e)
        {
            if (((ListView)sender).SelectedItem is IContextMenuCreator define)
            {
                ContextMenuHelper.Show((ListView)sender, define);
            }
        }

        private void OnPlatformPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "RasterCapabilities")
            {
                this.RaisePropertyChanged("IsAdvancedTriggered");
            }
        }

        #region INotifyPropertyChanged implementation
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string paramName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(paramName));
            }
        }
        #endregion
    }
}
