/*
 * Connects a raster's start or stop trigger slot to the trigger model. A DomainRasterTrigger wraps
 * one ITriggeredRaster and a RasterTriggerType, and passes most trigger settings (Name, Delay,
 * Condition, timeout, defines, sharing, per-property errors) through to whichever
 * DomainPlatformTrigger is assigned. Setting Enabled and unassigning do not change this object;
 * they dispatch application commands through the DomainAdapter. Within this class, the stored
 * enable state, assignment, validity and readiness change only in the Do* methods, which
 * DomainRasterTriggers calls. DoSetAssignedPlatformTrigger also sets or clears the raster's
 * StartTrigger or StopTrigger, so the assignment and the raster reference change together.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;

using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.RasterTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using torneTec.Common.Automation;

#pragma warning disable 1591

namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// Also implements IDomainPlatformTrigger, so callers can treat a raster trigger as its
    /// assigned platform trigger; those explicit members end up at the same forwarded properties.
    /// </summary>
    internal class DomainRasterTrigger: Trigger, IDomainRasterTrigger, IDomainPlatformTrigger, IContextMenuCreator, IDataErrorInfo
    {
        #region Private members

        /// <summary>
        /// Raster whose StartTrigger or StopTrigger slot this object fills; which slot depends on
        /// type in DoSetAssignedPlatformTrigger.
        /// </summary>
        private readonly ITriggeredRaster raster;
        /// <summary>
        /// Start or Stop; any other value makes DoSetAssignedPlatformTrigger throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private readonly RasterTriggerType type;
        /// <summary>
        /// Used to dispatch the enable and unassign commands built from Id.
        /// </summary>
        private readonly DomainAdapter domainAdapter;

        /// <summary>
        /// False until the constructor body ends, so an Enabled assignment that runs earlier, such
        /// as during base-class construction, dispatches no command.
        /// </summary>
        private readonly bool isInitialized;
        /// <summary>
        /// Source of Name, Delay, Condition, timeout, defines, sharing and per-property errors;
        /// null while nothing is assigned, and those members need it to be set before they are
        /// read.
        /// </summary>
        private DomainPlatformTrigger assignedPlatformTrigger;
        /// <summary>
        /// Written only through DoSetValidity and DoSetReadyForUse; both start false and are
        /// read-only to other code.
        /// </summary>
        private bool isValid;
        private bool isReadyForUse;

        #endregion

        #region Construction

        /// <summary>
        /// The id is the raster trigger key used in DomainRasterTriggers and in every command this
        /// object dispatches; no platform trigger is assigned yet.
        /// </summary>
        internal DomainRasterTrigger(string id, ITriggeredRaster raster, RasterTriggerType type, DomainAdapter domainAdapter)
        {
            this.Id = id;
            this.raster = raster;
            this.type = type;
            this.domainAdapter = domainAdapter;

            isInitialized = true;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Has the NotifyCollectionChangedEventHandler signature so it can be attached to a
        /// collection's CollectionChanged; since IsShared is read from the assigned platform
        /// trigger, any change in that collection is reported as a possible IsShared change.
        /// </summary>
        internal void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("IsShared");
        }

        #endregion

        #region IDomainRasterTrigger member

        /// <summary>
        /// Returns this raster trigger's own id, whereas IDomainPlatformTrigger.Id below returns
        /// the assigned platform trigger's id.
        /// </summary>
        string IDomainRasterTrigger.Id
        {
            get { return this.Id; }
        }

        IRaster IDomainRasterTrigger.Raster
        {
            get { return raster; }
        }

        RasterTriggerType IDomainRasterTrigger.Type
        {
            get { return type; }
        }

        /// <summary>
        /// Goes through the public Enabled override, so setting it dispatches a command instead of
        /// storing the value.
        /// </summary>
        bool IDomainRasterTrigger.IsEnabled
        {
            get
            {
                return Enabled;
            }
            set
            {
                Enabled = value;

            }
        }

        bool IDomainRasterTrigger.IsValid
        {
            get { return IsValid; }
        }
        bool IDomainRasterTrigger.IsReadyForUse
        {
            get { return IsReadyForUse; }
        }

        IDomainPlatformTrigger IDomainRasterTrigger.AssignedPlatformTrigger
        {
            get { return assignedPlatformTrigger; }
        }

        /// <summary>
        /// Requests unassignment by command only; the field and the raster's trigger slot are
        /// cleared only when DoSetAssignedPlatformTrigger receives null. A command the adapter
        /// rejects throws ArgumentException.
        /// </summary>
        public void UnassignTrigger()
        {
            UnassignPlatformTriggerFromRasterTriggerCommand command = new UnassignPlatformTriggerFromRasterTriggerCommand(this.Id);
            if (!domainAdapter.DispatchApplicationCommand(command))
            {
                throw new ArgumentException();
            }
        }

        #endregion

        #region IDomainPlatformTrigger member

        string IDomainPlatformTrigger.Id
        {
            get { return assignedPlatformTrigger.Id; }
        }

        string IDomainPlatformTrigger.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        bool IDomainPlatformTrigger.IsValid
        {
            get { return assignedPlatformTrigger.IsValid; }
        }


        double IDomainPlatformTrigger.Delay
        {
            get { return Delay; }
            set { Delay = value; }
        }

        string IDomainPlatformTrigger.Condition
        {
            get { return Condition; }
            set { Condition = value; }
        }

        IDomainPlatformTriggerDefines IDomainPlatformTrigger.Defines
        {
            get { return Defines; }
        }

        bool IDomainPlatformTrigger.UsesSimpleCondition
        {
            get { return assignedPlatformTrigger.UsesSimpleCondition; }
        }

        /// <summary>
        /// Folds the timeout pair into one nullable value: get yields null while TimeoutEnabled is
        /// false, otherwise Timeout. A non-null set writes only Timeout and leaves TimeoutEnabled
        /// as it is; a null set only clears TimeoutEnabled and keeps the stored Timeout.
        /// </summary>
        double? IDomainPlatformTrigger.Timeout
        {
            get
            {
                if (!TimeoutEnabled)
                {
                    return null;
                }
                else
                {
                    return Timeout;
                }
            }
            set
            {
                if (value.HasValue)
                {
                    Timeout = value.Value;
                }
                else
                {
                    TimeoutEnabled = false;
                }
            }
        }

        /// <summary>
        /// Acts on the assigned platform trigger; this object's own raster and type play no part.
        /// </summary>
        void IDomainPlatformTrigger.AssignToRaster(ITriggeredRaster triggeredRaster, RasterTriggerType rasterTriggerType)
        {
            assignedPlatformTrigger.AssignToRaster(triggeredRaster, rasterTriggerType);
        }

        void IDomainPlatformTrigger.Remove()
        {
            assignedPlatformTrigger.Remove();
        }

        #endregion

        #region IContextMenu member

        /// <summary>
        /// Builds the menu for the assigned platform trigger, not for this raster trigger.
        /// </summary>
        public void CreateContextMenu(torneTec.Common.ExtensibleContextMenus.IExtensibleMenuItems items)
        {
            DomainPlatformTriggerContextMenu.Create(items, assignedPlatformTrigger);
        }
        #endregion

        #region Base class overrides

        /// <summary>
        /// The object-level IDataErrorInfo error is always empty; only per-property errors from the
        /// indexer below are reported.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public string Error
        {
            get { return string.Empty; }
        }
        

        /// <summary>
        /// Per-property validation text is whatever the assigned platform trigger returns for the
        /// same property name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return assignedPlatformTrigger[columnName];
            }
        }




        /// <summary>
        /// Set once in the constructor and hidden from the property grid.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public string Id { get; }

        /// <summary>
        /// Supplies the platform trigger prefix, since the name shown here is the assigned platform
        /// trigger's name.
        /// </summary>
        protected override string DefaultNamePrefix
        {
            get { return Resources.stringPlatformTrigger; }
        }



        /// <summary>
        /// The name lives on the assigned platform trigger; the setter raises Name on this object
        /// as well, so bindings to it refresh. Delay, Condition, TimeoutEnabled and Timeout below
        /// follow the same pattern.
        /// </summary>
        public override string Name
        {
            get
            {
                return assignedPlatformTrigger.Name;
            }
            set
            {
                assignedPlatformTrigger.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Setting only dispatches SetRasterTriggerEnabledCommand; base.Enabled changes when
        /// DoSetEnabled runs. Nothing happens for an unchanged value or before construction ends.
        /// Enabling while CanBeEnabled is false throws InvalidOperationException, while disabling
        /// is always dispatched. A rejected command throws ArgumentException only under automation;
        /// otherwise it is ignored and Enabled keeps its old value.
        /// </summary>
        [SortOrder(-1)]
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                if (base.Enabled != value && isInitialized)
                {
                    if(!CanBeEnabled && value)
                    {
                        throw new InvalidOperationException();
                    }
                    SetRasterTriggerEnabledCommand command = new SetRasterTriggerEnabledCommand(this.Id, value);
                    if (!domainAdapter.DispatchApplicationCommand(command) && AutomationFlag.IsAutomated)
                    {
                        throw new ArgumentException();
                    }
                }
            }
        }

        /// <summary>
        /// Reflects the value last passed to DoSetValidity.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RASTERTRIGGER_VALIDITY", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RASTERTRIGGER_VALIDITY", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [SortOrder(-3)]
        public bool IsValid
        {
            get { return isValid; }
        }

        /// <summary>
        /// Reflects the value last passed to DoSetReadyForUse.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RASTERTRIGGER_READYFORUSE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RASTERTRIGGER_READYFORUSE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [SortOrder(-4)]
        public bool IsReadyForUse
        {
            get { return isReadyForUse; }
        }

        [SortOrder(-5)]
        public override double Delay
        {
            get
            {
                return assignedPlatformTrigger.Delay;
            }
            set
            {
                assignedPlatformTrigger.Delay = value;
                RaisePropertyChanged("Delay");
            }
        }

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_PLATFORMTRIGGER_CONDITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_PLATFORMTRIGGER_CONDITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [SortOrder(-6)]
        [HelpID(343932931)]
        [DependencyBinding("A37F4C71-E379-4fca-8C09-4BD425741CCF", true)]
        [DependencyInvokeBinding("IsAdvancedTriggered", true)]
        public string Condition
        {
            get
            {
                return assignedPlatformTrigger.Condition;
            }
            set
            {
                assignedPlatformTrigger.Condition = value;
                RaisePropertyChanged("Condition");
            }
        }

        /// <summary>
        /// Timeout's DependencyBinding uses this same DependencyMaster key, which ties Timeout to
        /// this property.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_PLATFORMTRIGGER_TIMEOUTENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_PLATFORMTRIGGER_TIMEOUTENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [SortOrder(-7)]
        [HelpID(343932982)]
        [DependencyMaster("F1C68FB8-DBC1-4ee9-BDDB-F1110EF383DE")]
        [DependencyInvokeBinding("IsAdvancedTriggered", true)]
        public bool TimeoutEnabled
        {
            get
            {
                return assignedPlatformTrigger.TimeoutEnabled;
            }
            set
            {
                assignedPlatformTrigger.TimeoutEnabled = value;
                RaisePropertyChanged("TimeoutEnabled");
            }
        }

        /// <summary>
        /// The setter checks no range itself; the 0 to double.MaxValue range is only declared
        /// through RangeCheck.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_PLATFORMTRIGGER_TIMEOUT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_PLATFORMTRIGGER_TIMEOUT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpID(343932932)]
        [DependencyBinding("F1C68FB8-DBC1-4ee9-BDDB-F1110EF383DE", true)]
        [DependencyInvokeBinding("IsAdvancedTriggered", true)]
        [SortOrder(-8)]
        [RangeCheck(0, double.MaxValue)]
        public double Timeout
        {
            get
            {
                return assignedPlatformTrigger.Timeout;
            }
            set
            {
                assignedPlatformTrigger.Timeout = value;
                RaisePropertyChanged("Timeout");
            }
        }
        #endregion

        /// <summary>
        /// Hidden from the grid and read straight from the assigned platform trigger.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public DomainPlatformTriggerDefines Defines
        {
            get { return assignedPlatformTrigger.Defines; }
        }

        /// <summary>
        /// Whatever the assigned platform trigger reports; OnCollectionChanged raises its change
        /// notification.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public bool IsShared
        {
            get { return assignedPlatformTrigger.IsShared; }
        }


        /// <summary>
        /// Applies an assignment. A non-null trigger is stored first and this object is then put
        /// into the raster's StartTrigger or StopTrigger slot. Null empties that slot first and
        /// clears the field afterwards. For a DomainPlatformTrigger this order keeps
        /// assignedPlatformTrigger set whenever the raster holds this object. The as-cast stores
        /// null for any other IDomainPlatformTrigger implementation.
        /// </summary>
        internal void DoSetAssignedPlatformTrigger(IDomainPlatformTrigger trigger)
        {
            if (trigger != null)
            {
                assignedPlatformTrigger = trigger as DomainPlatformTrigger;
            }

            ITrigger raster_trigger = trigger != null ? this : null;
            switch (type)
            {
                case RasterTriggerType.Start:
                    raster.StartTrigger = raster_trigger;
                    break;

                case RasterTriggerType.Stop:
                    raster.StopTrigger = raster_trigger;
                    break;

                // Throws after a non-null trigger has already been stored, and before a null one
                // would have cleared the field.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (trigger == null)
            {
                assignedPlatformTrigger = null;
            }
        }

        /// <summary>
        /// Writes base.Enabled directly, which skips the override and its command. It then notifies
        /// and marks both the experiment and the raster container as modified.
        /// </summary>
        internal void DoSetEnabled(bool isEnabled)
        {
            base.Enabled = isEnabled;
            RaisePropertyChanged("Enabled");
            ProjectExperiment.Instance.SetExperimentModified();
            SetRasterContainerModified();
        }

        internal void DoSetValidity(bool isValid)
        {
            this.isValid = isValid;
            RaisePropertyChanged("IsValid");
        }

        /// <summary>
        /// Public, unlike DoSetValidity, but it likewise only stores the value and notifies.
        /// </summary>
        public void DoSetReadyForUse(bool isReadyForUse)
        {
            this.isReadyForUse = isReadyForUse;
            RaisePropertyChanged("IsReadyForUse");
        }

    }
}
