/*
 * Wraps one platform trigger of the measurement configuration as an editable, data-bound object.
 * Property setters, Remove and AssignToRaster do not edit the model directly; they build command
 * objects and send them through DomainAdapter.DispatchApplicationCommand. The internal Do* methods
 * and UpdateDefines write the local state and raise change notifications. The Condition setter is
 * the one setter that also stores its value locally before dispatching, and conditionChanging
 * guards it against re-entry. IDataErrorInfo validates the condition text by parsing it with
 * DsDaqTCCWrapper and checking each variable it references against the Defines collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.DaqTCC;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.PlatformTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.RasterTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;
using torneTec.ControlDesk.Rasters.Interfaces.Dtos;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;


namespace torneTec.MeasurementConfiguration.Manager
{

    /// <summary>
    /// Platform trigger. Sets the delay between triggering event and triggering.
    /// </summary>
    internal class DomainPlatformTrigger : Trigger, IDomainPlatformTrigger, IContextMenuCreator, IDataErrorInfo
    {

        /// <summary>
        /// The default timeout value in seconds
        /// </summary>
        public const double TimeoutDefault = 1.0;


        [Browsable(false)]
        public string Id { get; }

        [Browsable(false)]
        public DomainPlatformTriggerDefines Defines { get; }


        private readonly DomainAdapter domainAdapter;
        private readonly MeasurementSignalList measurementSignalList;
        private readonly IMessageHandler messageHandler;
        /// <summary>
        /// Changed only by DoSetTimeout; the TimeoutEnabled setter only dispatches a command.
        /// </summary>
        private bool timeoutEnabled;
        private bool isValid;
        /// <summary>
        /// Re-entry guard for the Condition setter: any Condition assignment made while the setter
        /// is still running, including one through DoSetCondition, is ignored.
        /// </summary>
        private bool conditionChanging;
        /// <summary>
        /// Never null, because the Condition setter stores value ?? String.Empty, so Trim and the
        /// regex match can read it directly.
        /// </summary>
        private string condition = string.Empty;
        /// <summary>
        /// Kept while the timeout is disabled, because DoSetTimeout overwrites it only for a
        /// non-null value; re-enabling therefore sends the last timeout again.
        /// </summary>
        private double timeout = TimeoutDefault;

        /// <summary>
        /// Initializes a new instance of torneTec.MeasurementConfiguration.Manager.DomainPlatformTrigger.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        internal DomainPlatformTrigger(
            string id,
            string name,
            DomainAdapter domainAdapter,
            MeasurementSignalList measurementSignalList,
            IMessageHandler messageHandler,
            IVariablesManagement variablesManagement)
        {
            // Defines receives this trigger as its owner, so each define can address its commands
            // to this trigger.
            Defines = new DomainPlatformTriggerDefines(this, domainAdapter, measurementSignalList, variablesManagement);
            Id = id;
            // Writes base.Name directly. The overriding Name setter would check for duplicate
            // names and dispatch a rename, and measurementSignalList and domainAdapter are not
            // assigned yet at this point.
            base.Name = name;
            this.domainAdapter = domainAdapter;
            this.measurementSignalList = measurementSignalList;
            this.messageHandler = messageHandler;
        }


        /// <summary>
        /// Only re-raises IsShared, so bindings re-read the Clients count after the observed
        /// collection changes.
        /// </summary>
        internal void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(IsShared));
        }

        bool IDomainPlatformTrigger.UsesSimpleCondition => UsesSimpleCondition;
        double? IDomainPlatformTrigger.Timeout
        {
            // The interface models a disabled timeout as null; the stored timeout value is kept
            // while disabled.
            get => TimeoutEnabled ? Timeout : null;
            set
            {
                // A value goes through the Timeout setter, which ignores negative values; null
                // only disables the timeout and leaves the stored value untouched.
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

        string IDomainPlatformTrigger.Id => Id;
        string IDomainPlatformTrigger.Name
        {
            get => Name;
            set => Name = value;
        }
        bool IDomainPlatformTrigger.IsValid => IsValid;
        double IDomainPlatformTrigger.Delay
        {
            get => Delay;
            set => Delay = value;
        }
        string IDomainPlatformTrigger.Condition
        {
            get => Condition;
            set => Condition = value;
        }
        IDomainPlatformTriggerDefines IDomainPlatformTrigger.Defines => Defines;

        void IDomainPlatformTrigger.AssignToRaster(ITriggeredRaster triggeredRaster, RasterTriggerType rasterTriggerType) => AssignToRaster(triggeredRaster, rasterTriggerType);

        void IDomainPlatformTrigger.Remove() => Remove();

        public void CreateContextMenu(Common.ExtensibleContextMenus.IExtensibleMenuItems items)
        {
            DomainPlatformTriggerContextMenu.Create(items, this);
        }

        #region IDataErrorInfo Member

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        [Browsable(false)]
        public string Error => string.Empty;

        /// <summary>
        /// Gets the error message for the property or column with the supplied name.
        /// </summary>
        /// <param name="columnName">[in] error index (name of property or column).</param>
        /// <returns>Returns the error messages as string.</returns>
        public string this[string columnName] => columnName switch
        {
            "Condition" => string.IsNullOrEmpty(Condition) ? Resources.stringFormulaEmpty : CheckCondition(Condition),
            "AdvancedTriggerCheck" => Resources.stringOnlySimpleEdgeTriggerSupported,
            _ => string.Empty,
        };
        #endregion

        #region Trigger Overrides

        /// <summary>
        /// Platform triggers report themselves as always enabled, and the override has no setter.
        /// </summary>
        [Browsable(false)]
        public override bool Enabled => true;

        public override string Name
        {
            get => base.Name;
            set
            {
                // Assigning the current name does nothing, so rebinding the same value dispatches
                // no command.
                if (Name != value)
                {
                    // first check if the trigger list contains a trigger with the new name
                    if (measurementSignalList.KeyedObjects().OfType<ITrigger>().Any(t => t.Name == value))
                    {
                        // A name clash is reported only under automation, and the message
                        // handler's text becomes the exception message; otherwise the assignment
                        // is dropped without any change.
                        if (AutomationFlag.IsAutomated)
                        {
                            throw new ArgumentOutOfRangeException(messageHandler.SubmitMessage(new TriggerWithSameName(value)).GetMessageText());
                        }
                    }
                    else
                    {
                        // The local name is not changed here; DoRename writes base.Name. Under
                        // automation a rejected command throws.
                        RenamePlatformTriggerCommand command = new(this.Id, value);
                        if ((!this.domainAdapter.DispatchApplicationCommand(command)) && AutomationFlag.IsAutomated)
                        {
                            throw new ArgumentException();
                        }
                    }
                }
            }
        }

        public override double Delay
        {
            get => base.Delay;
            set
            {
                // Follows the same pattern as Name: an unchanged delay dispatches nothing, and
                // only DoSetDelay writes the local delay.
                if (Delay != value)
                {
                    SetPlatformTriggerDelayCommand command = new(this.Id, value);
                    if ((!this.domainAdapter.DispatchApplicationCommand(command)) && AutomationFlag.IsAutomated)
                    {
                        throw new ArgumentException();
                    }
                }
            }
        }

        public override void Remove()
        {
            RemovePlatformTriggerCommand command = new(this.Id);
            // Unlike the setters, a rejected removal throws whether or not automation is active.
            if (!this.domainAdapter.DispatchApplicationCommand(command))
            {
                throw new ArgumentException();
            }
        }

        protected override string DefaultNamePrefix => Resources.stringPlatformTrigger;

        #endregion Trigger Overrides

        internal void AssignToRaster(ITriggeredRaster triggeredRaster, RasterTriggerType rasterTriggerType)
        {
            // The cast throws InvalidCastException for a raster that does not implement
            // IRasterInternal; the raster's DTO Id is needed to find its raster trigger.
            IRasterInternal raster = (IRasterInternal)triggeredRaster;
            RasterDto triggeredRasterDto = raster.ToDto();
            // Takes the first raster trigger known to the domain adapter that belongs to this
            // raster and has the requested type. If none is found, the method throws instead of
            // dispatching.
            RasterTriggerDto chosenRasterTrigger = this.domainAdapter.RasterTriggers.FirstOrDefault(rt => rt.RasterId.Equals(triggeredRasterDto.Id) && rt.RasterTriggerType == rasterTriggerType);

            if (chosenRasterTrigger != null)
            {
                AssignPlatformTriggerToRasterTriggerCommand command = new AssignPlatformTriggerToRasterTriggerCommand(chosenRasterTrigger.Id, this.Id);
                if (!this.domainAdapter.DispatchApplicationCommand(command))
                {
                    throw new ArgumentException();
                }
            }
            else
            {
                throw new ArgumentException();
            }
        }

        #region Domain Updates

        /// <summary>
        /// Writes base.Name directly and bypasses the Name override, so no duplicate check or
        /// rename command runs.
        /// </summary>
        internal void DoRename(string newName)
        {
            base.Name = newName;
        }

        /// <summary>
        /// Writes base.Delay directly, so no delay command is dispatched.
        /// </summary>
        internal void DoSetDelay(double delay)
        {
            base.Delay = delay;
        }

        /// <summary>
        /// Unlike the other Do* methods, this goes through the public Condition setter. That setter
        /// dispatches a condition command unless the value is unchanged or a Condition assignment
        /// is already in progress.
        /// </summary>
        internal void DoSetCondition(string condition)
        {
            Condition = condition;
        }

        /// <summary>
        /// A null timeout only clears timeoutEnabled. For example, with timeout 2.5,
        /// DoSetTimeout(null) leaves timeout at 2.5, and a later TimeoutEnabled = true sends 2.5
        /// again. Both properties are notified, and the experiment and raster container are marked
        /// modified.
        /// </summary>
        internal void DoSetTimeout(double? timeout)
        {
            this.timeoutEnabled = timeout.HasValue;
            if (timeout.HasValue)
            {
                this.timeout = timeout.Value;
            }
            RaisePropertyChanged(nameof(TimeoutEnabled));
            RaisePropertyChanged(nameof(Timeout));
            ProjectExperiment.Instance.SetExperimentModified();
            SetRasterContainerModified();
        }

        /// <summary>
        /// Only stores and notifies; unlike DoSetTimeout, it does not mark the experiment modified.
        /// </summary>
        internal void DoSetValidity(bool isValid)
        {
            this.isValid = isValid;
            RaisePropertyChanged(nameof(IsValid));
        }

        /// <summary>
        /// Synchronizes Defines with the incoming list by SymbolName: names missing from the list
        /// are removed, unknown names are added, and matching names get their Uri updated only if
        /// it differs. For example, existing {A→u1, B→u2} and incoming {B→u3, C→u4} remove A, set B
        /// to u3 and add C.
        /// </summary>
        internal void UpdateDefines(IReadOnlyCollection<DefineDto> defines)
        {
            // Removals are collected first and applied afterwards, so the collection being
            // enumerated by the first loop is not altered during that loop.
            List<DomainPlatformTriggerDefine> removedDefines = new List<DomainPlatformTriggerDefine>();
            foreach (IDomainPlatformTriggerDefine existingDefine in Defines)
            {
                if (defines.FirstOrDefault(d => d.SymbolName == existingDefine.SymbolName) == null)
                {
                    removedDefines.Add(existingDefine as DomainPlatformTriggerDefine);
                }
            }

            foreach (DomainPlatformTriggerDefine removedDefine in removedDefines)
            {
                Defines.DoRemove(removedDefine);
            }

            foreach (DefineDto define in defines)
            {
                DomainPlatformTriggerDefine existingDefine = Defines.FirstOrDefault(d => d.SymbolName == define.SymbolName) as DomainPlatformTriggerDefine;
                if (existingDefine == null)
                {
                    Defines.DoAdd(define.SymbolName, define.Uri);
                }
                else if (existingDefine.Uri != define.Uri)
                {
                    existingDefine.DoSetUri(define.Uri);
                }
            }
        }

        #endregion Domain Updates

        #region Public Properties

        /// <summary>
        /// True when the whole condition is a single edge expression, e.g. "posedge(Speed, 10)" or
        /// "negedge( x , -1.5e3 )". A combined condition such as "posedge(A, 1) &amp;&amp;
        /// negedge(B, 2)" fails because the pattern is anchored at both ends.
        /// </summary>
        [Browsable(false)]
        public bool UsesSimpleCondition => Condition != null && ConditionRegEx.IsMatch(this.condition);

        /// <summary>
        /// Shared means more than one client; a null Clients array counts as not shared.
        /// </summary>
        [Browsable(false)]
        public bool IsShared => Clients != null ? Clients.Length > 1 : false;

        /// <summary>
        /// Gets the validity of the platform trigger.
        /// </summary>
        [Browsable(false)]
        public bool IsValid => isValid;

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_PLATFORMTRIGGER_CONDITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_PLATFORMTRIGGER_CONDITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [SortOrder(-5)]
        [HelpID(343932931)]
        [DependencyBinding("A37F4C71-E379-4fca-8C09-4BD425741CCF", true)]
        [DependencyInvokeBinding("IsAdvancedTriggered", true)]
        public string Condition
        {
            get => this.condition;
            set
            {
                // The conditionChanging guard turns nested assignments made during the dispatch
                // below into no-ops, so they cannot start a second dispatch.
                if ((Condition != value) && !this.conditionChanging)
                {
                    this.conditionChanging = true;
                    try
                    {
                        string oldValue = this.condition;
                        // The field is updated and announced before dispatching, so bindings see
                        // the new text at once. CanBeEnabled is false for blank text such as "
                        // ".
                        this.condition = value ?? String.Empty;
                        RaisePropertyChanged(nameof(Condition));
                        string trimmed = this.condition.Trim();
                        CanBeEnabled = trimmed.Length != 0;
                        SetPlatformTriggerConditionCommand command = new(this.Id, value);
                        // Under automation, a rejected command restores the old condition, its
                        // notification and CanBeEnabled before throwing; the finally block still
                        // clears the guard.
                        if ((!this.domainAdapter.DispatchApplicationCommand(command)) && AutomationFlag.IsAutomated)
                        {
                            this.condition = oldValue;
                            RaisePropertyChanged(nameof(Condition));
                            trimmed = this.condition.Trim();
                            CanBeEnabled = trimmed.Length != 0;
                            throw new ArgumentException();
                        }
                        // Reached when the command was accepted or when automation is off.
                        ProjectExperiment.Instance.SetExperimentModified();
                        SetRasterContainerModified();
                    }
                    finally
                    {
                        this.conditionChanging = false;
                    }
                }
            }
        }

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_PLATFORMTRIGGER_TIMEOUTENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_PLATFORMTRIGGER_TIMEOUTENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [SortOrder(-6)]
        [HelpID(343932982)]
        [DependencyMaster("F1C68FB8-DBC1-4ee9-BDDB-F1110EF383DE")]
        [DependencyInvokeBinding("IsAdvancedTriggered", true)]
        public bool TimeoutEnabled
        {
            get => this.timeoutEnabled;
            set
            {
                // Enabling sends the stored timeout and disabling sends null; the field itself
                // changes only in DoSetTimeout.
                if (TimeoutEnabled != value)
                {
                    SetPlatformTriggerTimeoutCommand command = new(this.Id, value ? this.timeout : null);
                    if ((!this.domainAdapter.DispatchApplicationCommand(command)) && AutomationFlag.IsAutomated)
                    {
                        throw new ArgumentException();
                    }
                }
            }
        }

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_PLATFORMTRIGGER_TIMEOUT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_PLATFORMTRIGGER_TIMEOUT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpID(343932932)]
        [DependencyBinding("F1C68FB8-DBC1-4ee9-BDDB-F1110EF383DE", true)]
        [DependencyInvokeBinding("IsAdvancedTriggered", true)]
        [SortOrder(-7)]
        [RangeCheck(0.0, double.MaxValue)]
        public double Timeout
        {
            get => this.timeout;
            set
            {
                // Negative values are dropped silently. Zero and larger values are dispatched even
                // when they equal the current timeout, because there is no equality check.
                if (0.0 <= value)
                {
                    SetPlatformTriggerTimeoutCommand command = new(this.Id, value);
                    if ((!this.domainAdapter.DispatchApplicationCommand(command)) && AutomationFlag.IsAutomated)
                    {
                        throw new ArgumentException();
                    }
                }
            }
        }

        #endregion Public Properties

        #region private methods

        private static string CreateSimpleConditionRegEx()
        {
            // Generates a regular expression to check the input of a SimpleTrigger
            const string pattern = @"^((posedge)|(negedge))\s*[(][ ]*\w*\s*[,]\s*([+-]?(\d*\.\d+|\d+(\.\d*)?)([eE][+-]?\d+)?)\s*[)]\s*$";
            return pattern;
        }

        /// <summary>
        /// Built once for the type from the fixed pattern and reused by UsesSimpleCondition for
        /// every trigger.
        /// </summary>
        private static readonly Regex ConditionRegEx = new Regex(CreateSimpleConditionRegEx());

        /// <summary>
        /// Checks the given condition for syntax errors and for variables that are not defined.
        /// </summary>
        /// <param name="checkCondition">The condition to check.</param>
        /// <returns>Returns the error messages, or an empty string if the condition is valid.</returns>
        public string CheckCondition(string checkCondition)
        {
            string errors = String.Empty;
            string[] variables;

            // On a syntax error the variables are not checked; each reported error is formatted
            // with its position, and the messages are joined by CRLF.
            if (!DsDaqTCCWrapper.ValidateCondition(checkCondition, out variables))
            {
                // exception samples: "posedge(X, 10) && !posedge(", "!posedge(X, y)"
                DsDaqTCCWrapper.DsSTccErrorInfo[] errorInfos;
                DsDaqTCCWrapper.GetErrorInfos(out errorInfos);

                foreach (DsDaqTCCWrapper.DsSTccErrorInfo errorInfo in errorInfos)
                {
                    if (errors != String.Empty)
                    {
                        errors += "\r\n";
                    }
                    errors += String.Format(Resources.stringAppendPosition, errorInfo.ErrorMsg, errorInfo.Position);
                }
            }
            else
            {
                // With valid syntax, every referenced variable must have a define with that symbol
                // name. For example, variables X, Y, Z with only Y defined yield "X, Z" inserted
                // into stringNotInAliasesList.
                foreach (string variable in variables)
                {
                    if (Defines.FindBySymbol(variable) == null)
                    {
                        if (errors != String.Empty)
                        {
                            errors += ", ";
                        }
                        errors += variable;
                    }
                }
                if (!String.IsNullOrEmpty(errors))
                {
                    errors = String.Format(Resources.stringNotInAliasesList, errors);
                }
            }

            // An empty result means the condition parsed and every variable it references is
            // defined.
            return errors;
        }

        #endregion private methods
    }
}
