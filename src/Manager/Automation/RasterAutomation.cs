/*
 * Exposes one raster (an IRaster owner) to COM automation clients. Each public interface member
 * first asks the STAInvoker whether the call must be marshalled. If so, it wraps itself and
 * re-enters through the invoker. Otherwise it runs inside an AutomationFlag scope, checks that the
 * owner is still present and forwards to the matching IXaMeasurementRasterInternal member, which
 * works directly on the owner. The owner reference is the only shared state: a Disposing handler
 * registered in the constructor clears it, after which every public member throws a COMException.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.DataTypes;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.PlatformServices;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.DataAccessInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.MeasurementConfiguration.Manager.Automation;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementRaster))]
    public class RasterAutomation
        : IXaMeasurementRaster, IXaMeasurementRasterInternal, IInternalObjectProvider
    {
        /// <summary>
        /// Decides per call whether the current thread may run a member directly; every public
        /// member consults it before touching the owner.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Becomes null once the owner raises Disposing. The internal members dereference it
        /// without a check, so they rely on the public wrappers having tested IsValid first.
        /// </summary>
        private IRaster Owner { get; set; }

        #region Construct new RasterAutomation instance

        /// <summary>
        /// Constructor of measurement raster automation. Internal use only!
        /// </summary>
        /// <param name="owner">raster to access via automation</param>
        internal RasterAutomation(IRaster owner)
        {
            Owner = owner;

            // Must follow the assignment above, because the subscription is made on Owner itself.
            EstablishDisposingHandling();
        }

        #endregion Construct new RasterAutomation instance

        #region IXaMeasurementRaster

        bool IXaMeasurementRaster.IsDefault
        {
            get
            {
                // The wrapped lambda calls this same property again through the invoker, so the
                // real work always happens in the else branch below.
                if (m_STAInvoker.InvokeRequired)
                {
                    var command = new STACallWrapper<bool>(() => ((IXaMeasurementRaster)this).IsDefault);
                    return m_STAInvoker.Call(command);
                }
                else
                {
                    // The flag scope covers both the validity check and the forwarded call, and it
                    // is disposed even when the COMException below is thrown.
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaMeasurementRasterInternal)this).IsDefault;
                        }
                        else
                        {
                            // A wrapper whose owner has been disposed reports this error instead
                            // of failing on a null owner.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        double IXaMeasurementRaster.MinimumSamplingPeriod
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var command = new STACallWrapper<double>(() => ((IXaMeasurementRaster)this).MinimumSamplingPeriod);
                    return m_STAInvoker.Call(command);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaMeasurementRasterInternal)this).MinimumSamplingPeriod;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The value is handed to the invoker separately, and the wrapped lambda
                    // receives it as its period argument when it re-enters this setter.
                    var command = new STACallWrapperVoid<double>(period => ((IXaMeasurementRaster)this).MinimumSamplingPeriod = period);
                    m_STAInvoker.Call(command, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // An InvalidOperationException from the internal setter, raised when
                        // editing is not allowed, propagates to the caller unchanged.
                        if (IsValid)
                        {
                            ((IXaMeasurementRasterInternal)this).MinimumSamplingPeriod = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        string IXaMeasurementRaster.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var command = new STACallWrapper<string>(() => ((IXaMeasurementRaster)this).Name);
                    return m_STAInvoker.Call(command);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {

                            return ((IXaMeasurementRasterInternal)this).Name;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        double IXaMeasurementRaster.SamplingPeriod
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var command = new STACallWrapper<double>(() => ((IXaMeasurementRaster)this).SamplingPeriod);
                    return m_STAInvoker.Call(command);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaMeasurementRasterInternal)this).SamplingPeriod;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        MeasurementRasterType IXaMeasurementRaster.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var command = new STACallWrapper<MeasurementRasterType>(() => ((IXaMeasurementRaster)this).Type);
                    return m_STAInvoker.Call(command);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaMeasurementRasterInternal)this).Type;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        bool IXaMeasurementRaster.IsVariableSupported(object Variable)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The method group itself is wrapped, so the invoker supplies Variable as the
                // argument when it re-enters this method.
                STACallWrapper<bool, object> command = new STACallWrapper<bool, object>(((IXaMeasurementRaster)this).IsVariableSupported);
                return m_STAInvoker.Call(command, Variable);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementRasterInternal)this).IsVariableSupported(Variable);
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        void IXaMeasurementRaster.SetAsDefault()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Re-enters this same method through the invoker, with no arguments.
                STACallWrapperVoid command = new STACallWrapperVoid(((IXaMeasurementRaster)this).SetAsDefault);
                m_STAInvoker.Call(command);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaMeasurementRasterInternal)this).SetAsDefault();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        #endregion IXaMeasurementRaster

        /// <summary>
        /// Stays true until Owner_Disposing clears the owner; no other state of the owner is
        /// checked.
        /// </summary>
        private bool IsValid
        {
            get
            {
                return (null != Owner);
            }
        }

        #region IDisposong

        /// <summary>
        /// An owner that does not implement IDisposingProvider is never subscribed, so its wrapper
        /// stays valid for its whole lifetime.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            if (null != Owner)
            {
                if (Owner is IDisposingProvider)
                {
                    (Owner as IDisposingProvider).Disposing += Owner_Disposing;
                }
            }
        }

        /// <summary>
        /// Unsubscribes before dropping the reference, so the owner's event no longer refers to
        /// this wrapper. Clearing Owner then makes IsValid false.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            (Owner as IDisposingProvider).Disposing -= Owner_Disposing;
            Owner = null;
        }

        #endregion IDisposong

        #region IInternalObjectProvider

        /// <summary>
        /// Returns the wrapped raster itself, or null after disposal.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get { return Owner; }
        }

        #endregion IInternalObjectProvider

        #region IXaMeasurementRaster

        string IXaMeasurementRasterInternal.Name
        {
            get { return Owner.Name; }
        }

        MeasurementRasterType IXaMeasurementRasterInternal.Type
        {
            // The cast goes by underlying numeric value, so the members of RasterTypes and
            // MeasurementRasterType must match value for value.
            get { return (MeasurementRasterType)Owner.Type; }
        }

        double IXaMeasurementRasterInternal.SamplingPeriod
        {
            get { return Owner.SamplingPeriod; }
        }

        bool IXaMeasurementRasterInternal.IsDefault
        {
            // An owner that is not IRasterInternal always reports false.
            get { return Owner is IRasterInternal && (Owner as IRasterInternal).IsDefaultRaster; }
        }

        void IXaMeasurementRasterInternal.SetAsDefault()
        {
            // Realtime rasters, and rasters whose platform is an ICalculatedVariablesPlatform,
            // cannot become the default and throw InvalidOperationException.
            if (Owner.Type != RasterTypes.Realtime && !(Owner.Platform is ICalculatedVariablesPlatform))
            {
                // Only Raster and RasterGroup owners expose a container. For any other owner type,
                // or a null container, the call returns without changing anything.
                IRasterContainer rasterContainer = (Owner as Raster)?.RasterContainer ?? (Owner as RasterGroup)?.RasterContainer;
                if (rasterContainer != null)
                {
                    rasterContainer.DefaultRaster = Owner;
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Returns true only when the identifier resolves to a variable on one of this raster's
        /// platform IDs, and the platform's raster service finds a raster group of this raster's
        /// name for that variable.
        /// </summary>
        public bool IsVariableSupported(object variableIdentifier)
        {
            var supportsRaster = false;

            string platformName = string.Empty;
            string uniqueName = string.Empty;
            // The wrapper is unwrapped first, so the checks below see its inner identifier,
            // whether that is an identifier object or a string.
            if (variableIdentifier is IXaVariableBaseInternal)
            {
                variableIdentifier = (variableIdentifier as IXaVariableBaseInternal).Identifier;
            }

            if (variableIdentifier is IXaVariableIdentifier)
            {
                var identifier = variableIdentifier as IXaVariableIdentifier;
                platformName = identifier.PlatformName;
                uniqueName = identifier.UniqueName;
            }

            // A string is split into a platform name, an internal path and a unique name. Only the
            // platform and unique names are used, after TranslateFromMpPath adjusts them in place.
            if (variableIdentifier is string)
            {
                string internal_path;
                MeasurementSignalList.SplitIdentificationString(variableIdentifier as string, out platformName, out internal_path, out uniqueName);
                MeasurementSignalList.Instance.TranslateFromMpPath(ref platformName, ref uniqueName, true);
            }

            IPlatformNameProvider platformNameProvider = ServiceAccess.GetService<IPlatformNameProvider>();

            // An identifier of any other type leaves both names empty and ends here with
            // ArgumentException. A missing platform name provider has the same result.
            if ((platformName.Length > 0) && (uniqueName.Length > 0) && (platformNameProvider != null))
            {
                var platformId = platformNameProvider.GetPlatformID(platformName);
                // The conditional access yields null when the platform has no variable description
                // wrapper, which then counts as unsupported.
                IVDVariable variable = VoCoordinator.GetVariableDescription(platformId).VarDescWrapper?.Variables.Item(uniqueName);
                bool isPartOfRasterPlatform = ((Platform)Owner.Platform).PlatformIds.Contains(platformId);
                // An unknown variable, or a platform outside this raster's platform IDs, gives
                // false without consulting the raster service.
                if ((variable != null) && isPartOfRasterPlatform)
                {
                    supportsRaster = IsValidRaster(platformId, Owner.Name, variable);
                }
            }
            else
            {
                throw new ArgumentException();
            }

            return supportsRaster;
        }

        /// <summary>
        /// This public property also implements IXaMeasurementRasterInternal, which the COM-facing
        /// property above forwards to.
        /// </summary>
        public double MinimumSamplingPeriod
        {
            get
            {
                return Owner.MinimumSamplingPeriod;
            }
            set
            {
                // Editing is allowed only on IRasterInternal owners that permit it. All other
                // owners throw InvalidOperationException.
                if (Owner is IRasterInternal && (Owner as IRasterInternal).AllowEditingMinimumSamplingPeriod)
                {
                    (Owner as IRasterInternal).MinimumSamplingPeriod = value;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        #endregion IXaMeasurementRaster

        /// <summary>
        /// Converts the legacy variable description into its modern form through the variables
        /// management service, then asks the raster's platform for the raster group that holds that
        /// variable under the given name. A non-null Result means the variable is supported.
        /// </summary>
        bool IsValidRaster(string platformIdRaster, string rasterName, IVDVariable variable)
        {
            var converter = ServiceAccess.GetService<IVariablesManagement>().VarDescWrapperConverter;
            var variableModern = converter.GetModernForLegacy(variable);
            return (Owner.Platform as Platform).RasterService.GetRasterGroup(variableModern, rasterName).Result != null;
        }
    }
}
