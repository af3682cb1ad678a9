/*
 * Exposes one triggered raster of the data logger as a COM automation object by wrapping an owner
 * raster object. Each IXaDataLoggerRaster member first asks STAInvoker whether the call is on the
 * wrong thread. If so, it builds a delegate to its own explicit implementation by name and lets
 * the invoker run it, so the second pass takes the direct path. The direct path opens an
 * AutomationFlag scope, checks that the owner is still set, and forwards to the
 * IXaDataLoggerRasterInternal members that do the work on the owner. When the owner raises
 * Disposing, the wrapper drops its owner, and from then on those members throw COMException.
 */
namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    using torneTec.Common.Automation;
    using torneTec.Common.Automation.Implementation;
    using static torneTec.Common.Automation.STAInvoker;
    using torneTec.Common.BasicVarDesc;
    using torneTec.Common.DataTypes;
    using torneTec.Common.MeasurementConfiguration;
    using torneTec.Common.PlatformServices;
    using torneTec.Common.Types.Utilities;
    using torneTec.Common.VariableFramework.VariableDescriptionModel;
    using torneTec.ControlDesk.VariablesManagementInterfaces;
    using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Implementation of <see cref="IXaDataLoggerRaster"/>.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaDataLoggerRaster))]
    public class DataLoggerRasterAutomation : IXaDataLoggerRaster, IInternalObjectProvider, IXaDataLoggerRasterInternal
    {
        #region Members

        /// <summary>
        /// One invoker per wrapper instance; every marshalled member uses it both to test
        /// InvokeRequired and to run the re-entrant call.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// The owner of the datalogger raster
        /// </summary>
        private ITriggeredRasterInternal Owner { get; set; }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        internal DataLoggerRasterAutomation(ITriggeredRaster owner)
        {
            // The cast throws InvalidCastException when the owner does not implement
            // ITriggeredRasterInternal; a null owner passes through and leaves IsValid false from
            // the start.
            Owner = (ITriggeredRasterInternal)owner;

            // Must run after Owner is assigned, because the subscription reads Owner to find the
            // Disposing event.
            EstablishDisposingHandling();
        }

        /// <see cref="IXaDataLoggerRaster.AutoRepeatEnabled"/>
        bool IXaDataLoggerRaster.AutoRepeatEnabled
        {
            get
            {
                // On the wrong thread the getter rebinds to itself through the full explicit
                // member name and hands that delegate to the invoker; the nested call then sees
                // InvokeRequired false and runs the block below.
                if (m_STAInvoker.InvokeRequired)
                {
                    // CreateDelegate with a method name throws ArgumentException if the string
                    // does not match the explicit implementation exactly, so the namespace and
                    // accessor prefix here must follow any rename of the interface.
                    STACallWrapper<bool> method = Delegate.CreateDelegate(typeof(STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.get_AutoRepeatEnabled") as STACallWrapper<bool>;
                    return m_STAInvoker.Call(method);
                }

                // The using block disposes the flag on every exit, including the COMException
                // thrown when the object is invalid.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Forwards to the internal implementation, which reads
                        // Owner.AutoRepeatEnabled without checking whether the logger is active.
                        return ((IXaDataLoggerRasterInternal)this).AutoRepeatEnabled;
                    }
                    // Reached when Owner_Disposing has cleared the owner or the constructor
                    // received null.
                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<bool> method = Delegate.CreateDelegate(typeof(STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.set_AutoRepeatEnabled") as STACallWrapperVoid<bool>;
                    // The value is passed through the invoker so the nested setter receives the
                    // same argument on the other thread.
                    m_STAInvoker.Call(method, value);
                    // Without this return the setter would also run the direct path on the calling
                    // thread, writing the value twice.
                    return;
                }

                // Same scope as the getter; the internal setter can additionally throw when the
                // data logger is active.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaDataLoggerRasterInternal)this).AutoRepeatEnabled = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }



        /// <see cref="IXaDataLoggerRaster.Downsampling"/>
        int IXaDataLoggerRaster.Downsampling
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same self-rebinding pattern as AutoRepeatEnabled, with int as the delegate's
                    // result type.
                    STACallWrapper<int> method = Delegate.CreateDelegate(typeof(STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.get_Downsampling") as STACallWrapper<int>;
                    return m_STAInvoker.Call(method);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The internal getter casts the owner to IRasterDownsampling, so an owner
                        // without that interface fails here with InvalidCastException.
                        return ((IXaDataLoggerRasterInternal)this).Downsampling;
                    }
                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<int> method = Delegate.CreateDelegate(typeof(STACallWrapperVoid<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.set_Downsampling") as STACallWrapperVoid<int>;
                    // Marshalled write of the downsampling factor; the nested call performs the
                    // active-logger check on the invoker's thread.
                    m_STAInvoker.Call(method, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaDataLoggerRasterInternal)this).Downsampling = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <see cref="IXaDataLoggerRaster.IsDefault"/>
        bool IXaDataLoggerRaster.IsDefault
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Read-only property, so only the getter needs the marshalling branch.
                    STACallWrapper<bool> method = Delegate.CreateDelegate(typeof(STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.get_IsDefault") as STACallWrapper<bool>;
                    return m_STAInvoker.Call(method);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The internal IsDefault is also public and tolerates a null owner, but
                        // this explicit path throws first when the owner is gone.
                        return ((IXaDataLoggerRasterInternal)this).IsDefault;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <see cref="IXaDataLoggerRaster.Name"/>
        string IXaDataLoggerRaster.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Name is read-only and simply mirrors Owner.Name once marshalled.
                    STACallWrapper<string> method = Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.get_Name") as STACallWrapper<string>;
                    return m_STAInvoker.Call(method);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaDataLoggerRasterInternal)this).Name;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <see cref="IXaDataLoggerRaster.SamplingPeriod"/>
        double IXaDataLoggerRaster.SamplingPeriod
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Read-only; the value comes unchanged from Owner.SamplingPeriod.
                    STACallWrapper<double> method = Delegate.CreateDelegate(typeof(STACallWrapper<double>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.get_SamplingPeriod") as STACallWrapper<double>;
                    return m_STAInvoker.Call(method);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaDataLoggerRasterInternal)this).SamplingPeriod;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <see cref="IXaDataLoggerRaster.StartTrigger"/>
        object IXaDataLoggerRaster.StartTrigger
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Returns whatever the internal getter builds: a new trigger wrapper or null.
                    STACallWrapper<object> method = Delegate.CreateDelegate(typeof(STACallWrapper<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.get_StartTrigger") as STACallWrapper<object>;
                    return m_STAInvoker.Call(method);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // A fresh TriggerAutomation is created on each read, so two reads do not
                        // return the same object.
                        return ((IXaDataLoggerRasterInternal)this).StartTrigger;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The object argument is marshalled as is; type checks happen only in the
                    // internal setter.
                    STACallWrapperVoid<object> method = Delegate.CreateDelegate(typeof(STACallWrapperVoid<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.set_StartTrigger") as STACallWrapperVoid<object>;
                    m_STAInvoker.Call(method, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaDataLoggerRasterInternal)this).StartTrigger = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <see cref="IXaDataLoggerRaster.StopTrigger"/>
        object IXaDataLoggerRaster.StopTrigger
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same pattern as StartTrigger; the internal getter can return one of three
                    // wrapper types.
                    STACallWrapper<object> method = Delegate.CreateDelegate(typeof(STACallWrapper<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.get_StopTrigger") as STACallWrapper<object>;
                    return m_STAInvoker.Call(method);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaDataLoggerRasterInternal)this).StopTrigger;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<object> method = Delegate.CreateDelegate(typeof(STACallWrapperVoid<object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.set_StopTrigger") as STACallWrapperVoid<object>;
                    // Marshalled write; the internal setter chooses its rules by the runtime type
                    // of the value.
                    m_STAInvoker.Call(method, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaDataLoggerRasterInternal)this).StopTrigger = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <see cref="IXaDataLoggerRaster.AddAdditionalRaster(string)"/>
        IXaDataLoggerAdditionalRaster IXaDataLoggerRaster.AddAdditionalRaster(string Name)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The two-argument delegate type takes the return type first and the parameter
                // type second.
                STACallWrapper<IXaDataLoggerAdditionalRaster, string> method = Delegate.CreateDelegate(typeof(STACallWrapper<IXaDataLoggerAdditionalRaster, string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.AddAdditionalRaster") as STACallWrapper<IXaDataLoggerAdditionalRaster, string>;
                return m_STAInvoker.Call(method, Name);
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    // Exceptions from the internal method, ArgumentException for a name clash or
                    // ArgumentOutOfRangeException for a failed creation, pass straight through to
                    // the COM caller.
                    return ((IXaDataLoggerRasterInternal)this).AddAdditionalRaster(Name);
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <see cref="IXaDataLoggerRaster.IsVariableSupported(object)"/>
        bool IXaDataLoggerRaster.IsVariableSupported(object Variable)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Marshals the variable argument unchanged; it may be a variable object, an
                // identifier object or a string.
                STACallWrapper<bool, object> method = Delegate.CreateDelegate(typeof(STACallWrapper<bool, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.IsVariableSupported") as STACallWrapper<bool, object>;
                return m_STAInvoker.Call(method, Variable);
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    // Can throw ArgumentException when no platform and variable name can be
                    // resolved from the argument.
                    return ((IXaDataLoggerRasterInternal)this).IsVariableSupported(Variable);
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <see cref="IXaDataLoggerRaster.SetAsDefault"/>
        void IXaDataLoggerRaster.SetAsDefault()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The non-generic void wrapper covers methods with no arguments and no return
                // value.
                STACallWrapperVoid method = Delegate.CreateDelegate(typeof(STACallWrapperVoid), this, "torneTec.ToolAutomation.ControlDeskNG.IXaDataLoggerRaster.SetAsDefault") as STACallWrapperVoid;
                m_STAInvoker.Call(method);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    ((IXaDataLoggerRasterInternal)this).SetAsDefault();
                    // The return keeps the direct path from falling through to the invalid-object
                    // exception below.
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        #region IXaDataLoggerRasterInternal

        /// <see cref="IXaDataLoggerRasterInternal.AddAdditionalRaster(string)"/>
        IXaDataLoggerAdditionalRaster IXaDataLoggerRasterInternal.AddAdditionalRaster(string name)
        {
            // The active-logger check comes first, so a running logger is reported even when the
            // name would also clash.
            DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);

            var addRaster = null as DataLoggerAdditionalRasterAutomation;
            var rasterContainer = Owner.RasterContainer;

            // Names must be unique across both ordinary and hardware polling rasters; for example,
            // if "Fast" is already in Rasters, adding "Fast" throws here before the container is
            // asked.
            if (rasterContainer.Rasters.Contains(name) || rasterContainer.HardwarePollingRasters.Contains(name))
            {
                throw new ArgumentException();
            }

            try
            {
                // The container creates the internal additional raster and links it to this owner;
                // a null result leaves addRaster null.
                var addRasterInner = rasterContainer?.AddAdditionalRasterInternal(name, Owner);
                if (addRasterInner != null)
                {
                    addRaster = new DataLoggerAdditionalRasterAutomation(addRasterInner);
                }
            }
            catch (Exception)
            {
                // Any failure inside the container is reported as ArgumentOutOfRangeException, and
                // the original exception is not passed on.
                throw new ArgumentOutOfRangeException();
            }

            // Null when the container returned no raster; otherwise a new automation wrapper
            // around it.
            return addRaster;
        }

        /// <see cref="IXaDataLoggerRasterInternal.AutoRepeatEnabled"/>
        bool IXaDataLoggerRasterInternal.AutoRepeatEnabled
        {
            // Reads go straight to the owner; only writes are blocked while the logger is active.
            get => Owner.AutoRepeatEnabled;
            set
            {
                // Changing the repeat mode is refused while the raster container's logger is
                // active.
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);
                Owner.AutoRepeatEnabled = value;
            }
        }

        /// <see cref="IXaDataLoggerRasterInternal.Downsampling"/>
        int IXaDataLoggerRasterInternal.Downsampling
        {
            // Requires the owner to implement IRasterDownsampling; the factor is stored on the
            // owner, not on this wrapper.
            get => ((IRasterDownsampling)Owner).DownsamplingFactor;
            set
            {
                // The same active-logger rule as the other setters applies before the factor is
                // written.
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);
                ((IRasterDownsampling)Owner).DownsamplingFactor = value;
            }
        }

        /// <see cref="IXaDataLoggerRasterInternal.IsDefault"/>
        public bool IsDefault => Owner is { } rasterInner && rasterInner.IsDefaultRaster;

        /// <see cref="IXaDataLoggerRasterInternal.IsVariableSupported(object)"/>
        public bool IsVariableSupported(object variableIdentifier)
        {
            // The result stays false unless the variable is found, lies on the owner's platform
            // and belongs to this raster.
            bool supported = false;
            // platform and variable stay empty unless one of the recognised argument forms fills
            // them, which sends the call to the ArgumentException branch.
            string platform = string.Empty;
            string variable = string.Empty;

            // Variable automation objects are first reduced to their identifier, so the identifier
            // check below handles both forms.
            if (variableIdentifier is IXaVariableBaseInternal)
            {
                variableIdentifier = (variableIdentifier as IXaVariableBaseInternal).Identifier;
            }

            if (variableIdentifier is IXaVariableIdentifier)
            {
                var varIdentifier = variableIdentifier as IXaVariableIdentifier;
                // Identifier objects already carry the platform name and the unique variable name.
                platform = varIdentifier.PlatformName;
                variable = varIdentifier.UniqueName;
            }
            else if (variableIdentifier is string)
            {
                // The string form is split into three parts; the middle part is discarded and only
                // platform and variable are kept.
                MeasurementSignalList.SplitIdentificationString(variableIdentifier as string, out platform, out _, out variable);
                // The translation may rewrite both platform and variable in place before they are
                // checked.
                MeasurementSignalList.Instance.TranslateFromMpPath(ref platform, ref variable, true);
            }

            var platformService = torneTec.Common.Types.Utilities.ServiceAccess.GetService<IPlatformNameProvider>();
            // A missing platform-name service also leads to ArgumentException rather than to
            // false.
            if (platform.Length > 0 && variable.Length > 0 && platformService != null)
            {
                var platformIdOfVar = platformService.GetPlatformID(platform);
                var variableDescriptionLoader = VoCoordinator.GetVariableDescription(platformIdOfVar);
                // A null VarDescWrapper or an unknown variable name yields null, which makes the
                // result false.
                var variableDescription = variableDescriptionLoader.VarDescWrapper?.Variables.Item(variable);
                // The owner's platform can cover several platform IDs; the variable must belong to
                // one of them.
                bool platformMatch = ((Platform)Owner.Platform).PlatformIds.Contains(platformIdOfVar);

                // Because of the && order, the raster-service lookup in IsValidRaster runs only
                // after the description is found and the platform matches.
                if (variableDescription != null && platformMatch && IsValidRaster(platformIdOfVar, Owner.Name, variableDescription))
                {
                    supported = true;
                }
            }
            else
            {
                // Thrown for arguments of other types, for identifiers that resolve to an empty
                // platform or variable, and when the service is missing.
                throw new ArgumentException();
            }

            return supported;
        }

        /// <see cref="IXaDataLoggerRasterInternal.Name"/>
        public string Name => Owner.Name;

        /// <see cref="IXaDataLoggerRasterInternal.SamplingPeriod"/>
        public double SamplingPeriod => Owner.SamplingPeriod;

        /// <see cref="IXaDataLoggerRasterInternal.SetAsDefault"/>
        public void SetAsDefault()
        {
            // Realtime rasters and rasters on a calculated-variables platform cannot become the
            // default and get InvalidOperationException.
            if (Owner.Type != RasterTypes.Realtime && !(Owner.Platform is ICalculatedVariablesPlatform))
            {
                // The container is taken from the owner as a Raster or as a RasterGroup; if it is
                // neither, the call does nothing and throws nothing.
                var rcontainer = (Owner as Raster)?.RasterContainer ?? (Owner as RasterGroup)?.RasterContainer;
                if (rcontainer != null)
                {
                    // Assigning the owner makes it the container's default, which IsDefault then
                    // reports through IsDefaultRaster.
                    rcontainer.DefaultRaster = Owner;
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <see cref="IXaDataLoggerRasterInternal.StartTrigger"/>
        object IXaDataLoggerRasterInternal.StartTrigger
        {
            get
            {
                object triggerAutomation = null;
                // Only platform triggers are wrapped as start triggers; any other trigger or no
                // trigger yields null.
                if (Owner.StartTrigger is PlatformTrigger)
                {
                    triggerAutomation = new TriggerAutomation((PlatformTrigger)Owner.StartTrigger);
                }
                return triggerAutomation;
            }
            set
            {
                // The start trigger cannot be changed while the logger is active.
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);
                // Accepted only when the value is a TriggerAutomation whose trigger has no Raster
                // yet and whose name is among the platform's available triggers; null or any other
                // type throws ArgumentException.
                if (value is TriggerAutomation triggerNew && (triggerNew.Owner.Raster == null) && Owner.Platform.AvailableTriggers.Contains(triggerNew.Owner.Name))
                {
                    Owner.StartTrigger = triggerNew.Owner;
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        /// <see cref="IXaDataLoggerRasterInternal.StopTrigger"/>
        object IXaDataLoggerRasterInternal.StopTrigger
        {
            get
            {
                // The three type tests run in sequence; the wrapper matching the stop trigger's
                // type is returned, and null for any other type.
                object triggerAutomation = null;
                if (Owner.StopTrigger is PlatformTrigger)
                {
                    triggerAutomation = new TriggerAutomation((PlatformTrigger)Owner.StopTrigger);
                }
                if (Owner.StopTrigger is DurationTrigger)
                {
                    triggerAutomation = new DurationTriggerAutomation((DurationTrigger)Owner.StopTrigger);
                }
                if (Owner.StopTrigger is SampleCountTrigger)
                {
                    triggerAutomation = new SampleCountTriggerAutomation((SampleCountTrigger)Owner.StopTrigger);
                }
                return triggerAutomation;
            }
            set
            {
                // Stop-trigger changes are also refused while the logger is active, before the
                // value's type is examined.
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);

                if (value is DurationTriggerAutomation)
                {
                    var durationTrigger = ((DurationTriggerAutomation)value).Owner;
                    // Duration stop triggers are allowed only on Serial rasters; for example, a
                    // free duration trigger on a Parallel raster throws ArgumentException.
                    if (durationTrigger.Raster == null && Owner.Type == RasterTypes.Serial)
                    {
                        Owner.StopTrigger = durationTrigger;
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }
                else if (value is SampleCountTriggerAutomation)
                {
                    var sampleCountTrigger = ((SampleCountTriggerAutomation)value).Owner;
                    // Sample-count stop triggers are allowed on Parallel and Serial rasters, again
                    // only if the trigger has no Raster yet.
                    if (sampleCountTrigger.Raster == null && (Owner.Type == RasterTypes.Parallel || Owner.Type == RasterTypes.Serial))
                    {
                        Owner.StopTrigger = sampleCountTrigger;
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }
                else if (value is TriggerAutomation)
                {
                    var platformTrigger = ((TriggerAutomation)value).Owner;
                    // Platform stop triggers additionally need the platform to report
                    // EventTriggered raster capabilities and to list the trigger's name.
                    if (platformTrigger.Raster == null && Owner.Platform.AvailableTriggers.Contains(platformTrigger.Name) && Owner.Platform.RasterCapabilities == RasterCapabilities.EventTriggered)
                    {
                        Owner.StopTrigger = platformTrigger;
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }
                else
                {
                    // Any other value, null included, is rejected.
                    throw new ArgumentException();
                }
            }
        }
        #endregion

        /// <summary>
        /// Converts the legacy variable description to its modern form through IVariablesManagement
        /// and asks the platform's raster service for the raster group of that variable under this
        /// raster's name; a non-null Result means the variable can be recorded in this raster.
        /// </summary>
        private bool IsValidRaster(string platformIdRaster, string rasterName, IVDVariable variable)
        {
            IVariablesManagement vm = ServiceAccess.GetService<IVariablesManagement>();
            IVariable modernVariable = vm.VarDescWrapperConverter.GetModernForLegacy(variable);
            return ((Platform)Owner.Platform).RasterService.GetRasterGroup(modernVariable, rasterName).Result != null;
        }

        #region IInternalObjectProvider Members

        /// <see cref="IInternalObjectProvider.InternalObject"/>
        object IInternalObjectProvider.InternalObject => Owner;

        #endregion

        #region Events

        /// <summary>
        /// Becomes false for good once Owner_Disposing has run; every explicit member checks it
        /// before forwarding.
        /// </summary>
        private bool IsValid => (Owner != null);

        /// <summary>
        /// Establishes handling of owner Disposing event
        /// </summary>
        private void EstablishDisposingHandling()
        {
            // Only owners that implement IDisposingProvider can invalidate the wrapper; other
            // owners stay referenced for the wrapper's lifetime.
            if (Owner != null && Owner is IDisposingProvider)
            {
                ((IDisposingProvider)Owner).Disposing += Owner_Disposing;
            }
        }

        /// <summary>
        /// Owner_Disposing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
            // Unsubscribing above needs the owner reference, so Owner is cleared only afterwards;
            // from then on IsValid is false.
            Owner = null;
        }
        #endregion
    }
}
