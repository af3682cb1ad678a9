/*
 * Models one sampling raster inside a raster container: its name, type and sampling period, plus
 * the signals assigned to it, which the property grid shows through the attributes on the public
 * properties. The constructor reads a configurable minimum sampling period only for rasters whose
 * own period is zero or less and that are not Task rasters. Dragged variables are checked once on
 * drag enter, and the cached result is returned on drag over and drag leave. A drop inserts the
 * variables through the measurement signal list under this container's and raster's names. When
 * the container's UseVO is set, SetRasterClientRaster links the raster to a client from the
 * coordinator's variable set, and Dispose raises Disposing and then unlinks it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common.Configuration;
using torneTec.Common.DataTypes;
using torneTec.Common.DynamicValue;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.Configuration.Settings;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using VariableDescription;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.InterfaceDefinitions.PlatformManagement;

using DragDropEffects = torneTec.Common.MeasurementConfiguration.DragDropEffects;

namespace torneTec.MeasurementConfiguration.Manager
{
    internal class Raster : PropertyChangedBase, IRasterInternal, IRaster, IPropertyProvider, IContextMenuCreator, IDragSupport, IDropSupport, IDisposable, IDisposingProvider
    {
        #region Member Variables

        private readonly RasterContainer rasterContainer;
        private readonly string name = string.Empty;
        private readonly RasterTypes type;
        private readonly double samplingPeriod;
        private ISignalsInternal signals = new Signals();
        /// <summary>
        /// Set by SetRasterClientRaster and cleared in Dispose, after the client has been told to
        /// drop this raster.
        /// </summary>
        private IRasterClient rasterClient;
        #endregion Member Variables

        #region Constructors and Destructors

        /// <summary>
        /// type and samplingPeriod are assigned before AllowEditingMinimumSamplingPeriod is read,
        /// because that check uses both. The settings value is requested with 0.001 passed as the
        /// default argument.
        /// </summary>
        public Raster(Rasters parent, RasterContainer rasterContainer, string name, RasterTypes type, double samplingPeriod)
        {
            Parent = parent;
            this.rasterContainer = rasterContainer;
            this.name = name;
            this.type = type;
            this.samplingPeriod = samplingPeriod;
            if (this.AllowEditingMinimumSamplingPeriod)
            {
                IReadSettings reader = ServiceAccess.GetService<IReadSettings>();
                minimumSamplingPeriod = reader.ReadFloat64(@"MeasurementConfiguration\Options", "MinimumSamplingPeriod", 0.001);
            }
        }

        #endregion

        #region Persistence

        /// <summary>
        /// Marks the owning container as modified; a null container is skipped.
        /// </summary>
        protected void SetRasterContainerModified()
        {
            RasterContainer?.SetModified();
        }

        #endregion

        #region IRasterInternal Members

        /// <summary>
        /// Null when the container's platform is not a Platform instance.
        /// </summary>
        [Browsable(false)]
        public Platform Platform
        {
            get
            {
                return this.rasterContainer.Platform as Platform;
            }
        }

        [Browsable(false)]
        public RasterContainer RasterContainer
        {
            get { return rasterContainer; }
        }

        [Browsable(false)]
        IRasterContainer IRasterInternal.RasterContainer
        {
            get { return this.RasterContainer; }
        }

        [Browsable(false)]
        public RasterGroup Group { get; set; }

        /// <summary>
        /// Compares this raster by reference with the container's default raster.
        /// </summary>
        [Browsable(false)]
        public bool IsDefaultRaster
        {
            get { return this.rasterContainer.DefaultRaster == this; }
        }

        [Browsable(false)]
        public int CollectionCount { get; set; }

        [Browsable(false)]
        public Rasters Parent { get; set; }

        #endregion IRasterInternal Members

        #region IRaster Members

        [Browsable(false)]
        public RasterTypes Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Returns the base ToString text, which is the type's full name, followed by the raster
        /// name and the platform name, separated by a colon and a comma.
        /// </summary>
        public override string ToString()
        {
            return $"{base.ToString()}: {Name}, {Platform.Name}";
        }

        #endregion IRaster Members

        #region ISignalsContainer Members

        public void AddSignal(ISignalInternal signal)
        {
            this.signals.Add(signal);
        }

        #endregion ISignalsContainer Members

        /// <summary>
        /// Runs only when the container's UseVO is set and no client is linked yet, so further
        /// calls after a successful link do nothing. The variable set is looked up by platform
        /// name, and the raster within it by this raster's name. The raster is registered only if
        /// that object implements IRasterClient.
        /// </summary>
        protected void SetRasterClientRaster()
        {
            if (this.RasterContainer.UseVO && rasterClient == null)
            {
                _VariableSet4 variableSet = (_VariableSet4) VoCoordinator.GetVariableSet(this.Platform.Name);
                if (variableSet != null)
                {
                    _VariableSetRaster iVariableSetRaster = variableSet.GetVariableSetRaster(this.name);
                    rasterClient = iVariableSetRaster as IRasterClient;
                    if (rasterClient != null)
                    {
                        rasterClient.SetRaster(this);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the raster only when it holds no signals: it is taken out of both the displayed
        /// collection and the full raster collection, and then the experiment is marked modified.
        /// Otherwise the signal count is reported through the message handler and the raster stays
        /// in place.
        /// </summary>
        public void RemoveHardwarePollingRaster()
        {
            if (this.Signals.Count == 0)
            {
                this.rasterContainer.DisplayedRastersCollection.Remove(this);
                this.rasterContainer.Rasters.Remove(this);
                ProjectExperiment.Instance.SetExperimentModified();
            }
            else
            {
                IMessage message = MeasurementConfiguration.Helpers.MessageHandlerAccess.MessageHandler.SubmitMessage(new NotRemoveHWPollingRaster(this.Signals.Count), null, null);
                MessageHandlerAccess.MessageHandler.DisplayMessages(message, null, Resources.stringDisplayModuleName);
            }
        }

        #region IRaster Members

        /// <summary>
        /// True only for a raster whose own period is zero or negative and whose type is not Task.
        /// For example, a HardwarePolling raster with period 0 qualifies, but a Task raster with
        /// period 0 does not.
        /// </summary>
        [Browsable(false)]
        public bool AllowEditingMinimumSamplingPeriod
        {
            get
            {
                return (this.samplingPeriod <= 0.0 && this.Type != RasterTypes.Task);
            }
        }

        #endregion IRaster Members

        [Browsable(false)]
        public bool ConfigurationEnabled
        {
            get { return this.RasterContainer.ConfigurationEnabled; }
        }

        #region IRaster Members

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RASTER_NAME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RASTER_NAME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpID(343932953)]
        [SortOrder(3)]
        public virtual string Name
        {
            get
            {
                return name;
            }
        }

        [Browsable(false)]
        public virtual string ShortName
        {
            get
            {
                // Hardware-polling and calculated-variables task rasters get a name built from the
                // period in milliseconds: a period of 0.5 s gives "500ms HWP" or "500ms Calc".
                // Every other type uses the raster name.
                string name = this.name;
                if (RasterTypes.HardwarePolling == this.Type)
                {
                    name = (this.SamplingPeriod * 1000).ToString() + "ms HWP";
                }
                if (RasterTypes.CalculatedVariablesTask == this.Type)
                {
                    name = (this.SamplingPeriod * 1000).ToString() + "ms Calc";
                }

                return name;
            }
        }

        [Browsable(false)]
        IPlatform IRaster.Platform
        {
            get { return rasterContainer.Platform; }
        }

        [Browsable(false)]
        public virtual ISignals Signals
        {
            get { return this.signals; }
        }

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RASTER_SAMPLINGPERIOD", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RASTER_SAMPLINGPERIOD", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpID(343932954)]
        [Unit("s")]
        [SortOrder(2)]
        public virtual double SamplingPeriod
        {
            get { return this.samplingPeriod; }
        }

        private double minimumSamplingPeriod;

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RASTER_MINIMUMSAMPLINGPERIOD", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RASTER_MINIMUMSAMPLINGPERIOD", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpID(343932993)]
        [Unit("s")]
        [SortOrder(1)]
        [DependencyInvokeBinding("AllowEditingMinimumSamplingPeriod", true)]
        [RangeCheck(0.0, double.MaxValue, false, true)]
        public double MinimumSamplingPeriod
        {
            get
            {
                // Editable rasters report the stored minimum; all other rasters report their own
                // sampling period.
                return AllowEditingMinimumSamplingPeriod ? this.minimumSamplingPeriod : this.samplingPeriod;
            }
            set
            {
                // A value of zero or below is not stored and raises no change notification. Under
                // automation it throws ArgumentOutOfRangeException; otherwise it is ignored.
                if (value <= 0.0)
                {
                    if (torneTec.Common.Automation.AutomationFlag.IsAutomated)
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                }
                else
                {
                    this.minimumSamplingPeriod = value;
                    RaisePropertyChanged("MinimumSamplingPeriod");
                }
            }
        }

        [Browsable(false)]
        public bool IsCalculatedRaster
        {
            get
            {
                // Covers both calculated task types, the plain one and the bus one.
                return (this.Type == RasterTypes.CalculatedVariablesTask || this.Type == RasterTypes.BusCalculatedVariablesTask);
            }
        }

        #endregion IRaster Members

        #region Events

        public event EventHandler Disposing;

        #endregion Events

        [Browsable(false)]
        public virtual object PropertyObject
        {
            get { return this; }
        }

        [Browsable(false)]
        public virtual object DataObject
        {
            // Builds a new drag payload on each read: a MeasurementDataObject holding only this
            // raster, wrapped in a WPF DataObject. If the payload's Rasters collection is not
            // IModifiableRasters, the payload carries no raster.
            get
            {
                MeasurementDataObject measurementDataObject = new MeasurementDataObject();
                IModifiableRasters rasters = measurementDataObject.Rasters as IModifiableRasters;
                if (rasters != null)
                {
                    rasters.Add(this);
                }

                return new System.Windows.DataObject(measurementDataObject);
            }
        }
        
        /// <summary>
        /// Result of the last OnDragEnter, returned unchanged by OnDragOver and OnDragLeave.
        /// </summary>
        private DragDropEffects effect;

        /// <summary>
        /// Accepts the drag as Move only in full or bus-navigator standalone mode with
        /// configuration enabled, and only when at least one variable is dragged and every one
        /// passes IsValid. An empty drag yields None. The wait cursor covers the per-variable
        /// checks.
        /// </summary>
        public virtual DragDropEffects OnDragEnter(object sender, object args)
        {
            effect = DragDropEffects.None;
            if (ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive() && this.RasterContainer.ConfigurationEnabled)
            {
                Cursor.Current = Cursors.WaitCursor;
                IEnumerable<SignalIdentifier> draggedVariables = MeasurementSignalList.GetDraggedVariables(args);
                if (draggedVariables.Any() && draggedVariables.All(IsValid))
                {
                    effect = DragDropEffects.Move;
                }
                Cursor.Current = Cursors.Default;
            }
            return effect;
        }

        /// <summary>
        /// The checks are combined with &amp;=, so resolving, CanBeMeasured and the platform check
        /// all run even after an earlier one fails; only the last two checks are skipped once ok is
        /// false. A calculated variable fits any calculated raster, or another raster only when its
        /// RasterSource equals this platform's DisplayName. Any other variable depends on the
        /// container's AcceptsVariable. The final check rejects a variable whose signal origin in
        /// this container already has signals.
        /// </summary>
        private bool IsValid(SignalIdentifier identifier)
        {
            bool ok;
            IVariableIdentifierConverter converter = ServiceAccess.GetService<IVariablesManagement>()
                .IdentifierConverter;
            VariableIdentifier variableIdentifier = identifier.VariableIdentifier;
            ok = converter.TryResolve(ref variableIdentifier, out var variable);
            ok &= MeasurementSignalList.CanBeMeasured(identifier.VariableIdentifier);

            if (variable is ICalculatedVariable calculatedVariable)
            {
                ok &= this.IsCalculatedRaster ||
                      calculatedVariable.RasterSource == this.Platform.DisplayName;
            }
            else
            {
                ok &= this.RasterContainer.AcceptsVariable(variable);
            }

            if (ok)
            {
                ok &= MeasurementSignalList.Instance.IsValidRaster(variable, Name, this.RasterContainer);
                ISignalOriginInternal signalOrigin = MeasurementSignalList.Instance.SignalManager.FindSignalOrigin(this.RasterContainer, variable);
                ok &= (signalOrigin == null || !signalOrigin.Signals.Any());
            }

            return ok;
        }

        public virtual DragDropEffects OnDragOver(object sender, object args)
        {
            return effect;
        }

        public virtual DragDropEffects OnDragLeave(object sender, object args)
        {
            return effect;
        }

        /// <summary>
        /// Runs no validation of its own and inserts the dragged variables under this container's
        /// and raster's names.
        /// </summary>
        public virtual void OnDrop(object sender, object args)
        {
            MeasurementSignalList.Instance.InsertDraggedVariables(args, this.RasterContainer.Name, this.Name);
        }

        public virtual void CreateContextMenu(Common.ExtensibleContextMenus.IExtensibleMenuItems items)
        {
            RasterContextMenu.Create(items, this);
        }

        /// <summary>
        /// Notifies Disposing subscribers first, then tells the linked client to drop this raster
        /// and forgets the client. A second call raises Disposing again but skips the client step.
        /// </summary>
        public virtual void Dispose()
        {
            if (Disposing != null)
            {
                Disposing(this, new EventArgs());
            }
            if (rasterClient != null)
            {
                rasterClient.SetRaster(null);
                rasterClient = null;
            }
        }
    }
}
