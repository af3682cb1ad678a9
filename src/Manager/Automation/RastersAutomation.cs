/*
 * Exposes the raster collection (a Rasters owner) to COM automation with the same dispatch as the
 * single-raster wrapper. Each public member re-enters through the STAInvoker when required;
 * otherwise, inside an AutomationFlag scope, it checks that the owner is still present and
 * forwards to its IXaMeasurementRastersInternal counterpart. Rasters leave this class only as new
 * automation wrappers built by CreateRasterAutomation, whether they are reached by enumeration, by
 * name or index, or as the default. A Disposing subscription made in the constructor clears the
 * owner, after which every public member throws a COMException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.Automation.Types;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.DataAccessInterfaces;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementRasters))]
    public class RastersAutomation
        : IXaMeasurementRasters, IXaMeasurementRastersInternal, IInternalObjectProvider
    {
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Becomes null once the collection raises Disposing; the internal members use it without a
        /// null check.
        /// </summary>
        private Rasters Owner { get; set; }

        #region Construct new RastersAutomation instance

        /// <summary>
        /// Constructor of measurement raster collection automation
        /// </summary>
        /// <param name="owner">raster collection to access by automation</param>
        internal RastersAutomation(Rasters owner)
        {
            Owner = owner;

            // The hard cast in EstablishDisposingHandling requires the owner to implement
            // IDisposingProvider and throws InvalidCastException otherwise.
            EstablishDisposingHandling();
        }

        #endregion Construct new RastersAutomation instance

        #region IXaMeasurementRasters

        int IXaMeasurementRasters.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var command = new STACallWrapper<int>(() => ((IXaMeasurementRasters)this).Count);
                    return m_STAInvoker.Call(command);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {

                            return ((IXaMeasurementRastersInternal)this).Count;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }
        object IXaMeasurementRasters.DefaultRaster
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Re-enters this same property through the invoker, so the work happens in the
                    // else branch.
                    var command = new STACallWrapper<object>(() => ((IXaMeasurementRasters)this).DefaultRaster);
                    return m_STAInvoker.Call(command);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            return ((IXaMeasurementRastersInternal)this).DefaultRaster;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        bool IXaMeasurementRasters.Contains(Object Raster)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The invoker passes Raster back into this method when it re-enters.
                STACallWrapper<bool, Object> command = new STACallWrapper<bool, Object>(((IXaMeasurementRasters)this).Contains);
                return m_STAInvoker.Call(command, Raster);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementRastersInternal)this).Contains(Raster);
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        IEnumerator IXaMeasurementRasters.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                var command = new STACallWrapper<IEnumerator>(((IXaMeasurementRasters)this).GetEnumerator);
                // Whatever the internal enumerator yields is returned to the COM caller unchanged.
                return m_STAInvoker.Call(command);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementRastersInternal)this).GetEnumerator();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        object IXaMeasurementRasters.Item(object Raster)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STACallWrapper<object, object> command = new STACallWrapper<object, object>(((IXaMeasurementRasters)this).Item);
                return m_STAInvoker.Call(command, Raster);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementRastersInternal)this).Item(Raster);
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        #endregion IXaMeasurementRasters

        /// <summary>
        /// Stays true until Owner_Disposing clears the owner.
        /// </summary>
        private bool IsValid
        {
            get
            {
                return (null != Owner);
            }
        }
        #region IDisposong

        private void EstablishDisposingHandling()
        {
            if (null != Owner)
            {
                if (null != Owner)
                {
                    ((IDisposingProvider)Owner).Disposing += Owner_Disposing;
                }
            }
        }

        /// <summary>
        /// Unsubscribes before clearing the reference, so the collection no longer refers to this
        /// wrapper. Every public member then throws.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
            Owner = null;
        }

        #endregion IDisposong

        #region IInternalObjectProvider

        object IInternalObjectProvider.InternalObject
        {
            get { return Owner; }
        }

        #endregion IInternalObjectProvider

        #region IXaMeasurementRasters

        /// <summary>
        /// Only a string name can match; an index or any other type returns false instead of
        /// throwing.
        /// </summary>
        bool IXaMeasurementRastersInternal.Contains(object raster)
        {
            bool contains = false;
            if (raster is string)
            {
                // The name comparison is exact and case-sensitive: "Raster1" does not match
                // "raster1".
                contains = Owner.FirstOrDefault<IRasterInternal>(p => p.Name == (string)raster) != null;
            }
            return contains;
        }

        int IXaMeasurementRastersInternal.Count
        {
            get
            {
                return Owner.Count;
            }
        }

        IEnumerator IXaMeasurementRastersInternal.GetEnumerator()
        {
            // Wrappers are created lazily as the enumerator advances, so each enumeration yields
            // new wrapper objects rather than reusing earlier ones.
            return new AutomationEnumerator(Owner, obj => CreateRasterAutomation(obj as IRasterInternal));
        }

        /// <summary>
        /// The order of the checks matters. An additional raster that is also triggered must be
        /// caught first, or the triggered branch would take it. An item that matches no branch
        /// yields null.
        /// </summary>
        object CreateRasterAutomation(IRasterInternal item)
        {
            object var = null;
            if ((item is IAdditionalRaster) && (item is ITriggeredRaster))
            {
                var = new AdditionalTriggeredRasterAutomation(item as IAdditionalRaster);
            }
            else if (item is ITriggeredRaster)
            {
                var = new TriggeredRasterAutomation(item as ITriggeredRaster);
            }
            else if ((item is Raster) || (item is RasterGroup))
            {
                var = new RasterAutomation(item);
            }
            return var;
        }

        object IXaMeasurementRastersInternal.Item(object raster)
        {
            try
            {
                if (raster is string)
                {
                    // First throws InvalidOperationException when no raster has the name. The
                    // catch below turns that into ArgumentException.
                    return CreateRasterAutomation(Owner.First<IRasterInternal>(r => r.Name == (string)raster));
                }
                else
                {
                    // Numeric strings never reach this line, so "3" is looked up as a name. A
                    // double is rounded to the nearest even integer (2.5 becomes 2), and null
                    // converts to 0.
                    int index = Convert.ToInt32(raster);
                    return CreateRasterAutomation(Owner[index]);
                }
            }
            catch (SystemException)
            {
                // Any SystemException, such as a failed lookup, a conversion error or an index out
                // of range, is reported as ArgumentException.
                throw new ArgumentException();
            }
        }

        object IXaMeasurementRastersInternal.DefaultRaster
        {
            get
            {
                // The typed range variable casts each element to IRasterInternal. The first raster
                // flagged as default wins, and null means none is flagged.
                IRasterInternal raster = (from IRasterInternal r in Owner where r.IsDefaultRaster == true select r).FirstOrDefault();
                // Each read builds a new wrapper, so two reads do not return the same object.
                return raster == null ? null : CreateRasterAutomation(raster);
            }
        }

        #endregion IXaMeasurementRasters
    }
}
