/*
 * Exposes a Rasters collection to automation clients as hardware polling rasters. It offers the
 * count, a name-based containment test, enumeration, and lookup by name or index. Each public
 * member marshals through STAInvoker when required, and otherwise checks under an AutomationFlag
 * that the owner still exists before forwarding to the internal implementation. Every element
 * handed out is a newly created HardwarePollingRasterAutomation around the underlying raster. The
 * owner reference is dropped when the owner raises Disposing.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementHardwarePollingRasters))]
    public class HardwarePollingRastersAutomation : IXaMeasurementHardwarePollingRasters,
        IXaMeasurementHardwarePollingRastersInternal, IInternalObjectProvider
    {

        /// <summary>
        /// The owner must also be an IDisposingProvider, because the disposal hook casts it without
        /// a type check.
        /// </summary>
        internal HardwarePollingRastersAutomation(Rasters owner) : base()
        {
            Owner = owner;
            EstablishDisposingHandling();
        }

        #region IXaMeasurementHardwarePollingRasters Implementation

        /// <summary>
        /// The public count goes through marshalling and the validity check before reaching the
        /// internal Count.
        /// </summary>
        int IXaMeasurementHardwarePollingRasters.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> del = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRasters.get_Count");
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (new AutomationFlag())
                    {
                        if (IsValid)
                        {
                            return ((IXaMeasurementHardwarePollingRastersInternal)this).Count;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The public member only marshals and validates; the name matching happens in the internal
        /// Contains.
        /// </summary>
        bool IXaMeasurementHardwarePollingRasters.Contains(object Raster)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, object> del = (STAInvoker.STACallWrapper<bool, object>)Delegate.CreateDelegate(
                    typeof(STAInvoker.STACallWrapper<bool, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRasters.Contains");
                return m_STAInvoker.Call(del, Raster);
            }
            else
            {
                using (new AutomationFlag())
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementHardwarePollingRastersInternal)this).Contains(Raster);
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// The enumerator is created on the invoker's thread when marshalling applies. Its MoveNext
        /// calls create the element wrappers later, on whatever thread iterates.
        /// </summary>
        IEnumerator IXaMeasurementHardwarePollingRasters.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> del = (STAInvoker.STACallWrapper<IEnumerator>)Delegate.CreateDelegate(
                    typeof(STAInvoker.STACallWrapper<IEnumerator>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRasters.GetEnumerator");
                return m_STAInvoker.Call(del);
            }
            else
            {
                using (new AutomationFlag())
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementHardwarePollingRastersInternal)this).GetEnumerator();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Lookup rules and error mapping live in the internal Item below.
        /// </summary>
        IXaMeasurementHardwarePollingRaster IXaMeasurementHardwarePollingRasters.Item(object Raster)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaMeasurementHardwarePollingRaster, object> del = (STAInvoker.STACallWrapper<IXaMeasurementHardwarePollingRaster, object>)Delegate.CreateDelegate(
                    typeof(STAInvoker.STACallWrapper<IXaMeasurementHardwarePollingRaster, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRasters.Item");
                return m_STAInvoker.Call(del, Raster);
            }
            else
            {
                using (new AutomationFlag())
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementHardwarePollingRastersInternal)this).Item(Raster);
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        #endregion IXaMeasurementHardwarePollingRasters Implementation

        #region private

        private bool IsValid
        {
            get
            {
                return Owner != null;
            }
        }

        private void EstablishDisposingHandling()
        {
            // Both checks test the same condition. A non-null owner that is not an
            // IDisposingProvider makes the cast throw InvalidCastException in the constructor.
            if (Owner != null && Owner != null)
            {
                ((IDisposingProvider)Owner).Disposing += Owner_Disposing;
            }
        }

        /// <summary>
        /// The cast needs Owner, so unsubscribing has to happen before it is set to null.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
            Owner = null;
        }

        /// <summary>
        /// Matches by name only. Any non-string argument, such as an index or a wrapper object,
        /// returns false. For example, "A" gives true if some entry is named "A".
        /// </summary>
        bool IXaMeasurementHardwarePollingRastersInternal.Contains(object raster)
        {
            bool result = false;
            if (raster is string)
            {
                result = Owner.FirstOrDefault<IRasterInternal>(p => p.Name == (string)(raster)) != null;
            }

            return result;
        }

        /// <summary>
        /// Counts every entry in the owner collection, with no filtering by raster type.
        /// </summary>
        int IXaMeasurementHardwarePollingRastersInternal.Count
        {
            get
            {
                return Owner.Count;
            }
        }

        /// <summary>
        /// A new wrapper is created on each step, so enumerating twice yields different wrapper
        /// objects for the same raster. Each wrapper subscribes to its raster's disposal.
        /// </summary>
        IEnumerator IXaMeasurementHardwarePollingRastersInternal.GetEnumerator()
        {
            return new AutomationEnumerator(Owner, (obj) => new HardwarePollingRasterAutomation(obj as IRasterInternal));
        }

        /// <summary>
        /// A string selects the first entry with that name; anything else is converted to an int
        /// index. For example, Item("2") looks for a raster named "2", not index 2, and a double
        /// 2.6 is rounded by Convert.ToInt32 to index 3.
        /// </summary>
        IXaMeasurementHardwarePollingRaster IXaMeasurementHardwarePollingRastersInternal.Item(object raster)
        {
            try
            {
                if (raster is string)
                {
                    return new HardwarePollingRasterAutomation(Owner.First<IRasterInternal>(r => r.Name == (string)(raster)));
                }
                else
                {
                    return new HardwarePollingRasterAutomation(Owner[Convert.ToInt32(raster)]);
                }
            }
            catch (SystemException)
            {
                // Any SystemException from the lookup is replaced by a message-less
                // ArgumentException, so callers cannot tell which case failed. Such exceptions
                // include no name match, a failed conversion, or a bad index.
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Returns the wrapped Rasters collection, or null after disposal.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get
            {
                return Owner;
            }
        }

        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Cleared by Owner_Disposing. Every public member checks it through IsValid before use.
        /// </summary>
        private Rasters Owner { get; set; }

        #endregion
    }
}
