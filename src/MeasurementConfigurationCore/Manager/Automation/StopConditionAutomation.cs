/*
 * Exposes a recorder stop condition to COM automation clients as IXaStopCondition. Each public
 * accessor first asks m_STAInvoker whether the call has to be moved to another thread. If so, it
 * binds a delegate to its own accessor by name and passes it through the invoker. Otherwise it
 * opens an AutomationFlag scope, checks that the owner is still set and forwards to the
 * IXaStopConditionInternal implementation, which reads and writes the owner. The owner is attached
 * in the constructor and dropped when it raises Disposing, after which every public accessor
 * throws. Enabled and Type share previousStopOption, so a disabled condition still remembers which
 * kind of stop it was.
 */
namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    using torneTec.Common.Automation;
    using torneTec.Common.Automation.Implementation;
    using torneTec.MeasurementConfiguration.Manager;
    using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Implements the stop condition object.
    /// </summary>
    [ComDefaultInterface(typeof(IXaStopCondition))]
    [ComVisible(true)]
    public class StopConditionAutomation : IXaStopCondition, IInternalObjectProvider, IXaStopConditionInternal
    {
        /// <summary>
        /// For doing changes in the main thread private field m_STAInvoker is used.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Specifies whether the stop condition is enabled.
        /// </summary>
        bool IXaStopCondition.Enabled
        {
            get
            {
                // When InvokeRequired is true, this call does not touch the owner at all; it only
                // hands a delegate to the invoker.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Explicit interface accessors carry the fully qualified interface name as
                    // their method name, so this string must match the namespace, interface and
                    // property exactly. After a rename, CreateDelegate finds no method and throws
                    // ArgumentException at run time instead of failing at build time.
                    var wrapper = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<bool>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaStopCondition.get_Enabled");
                    // The delegate targets this same getter, so when the invoker runs it without
                    // InvokeRequired it takes the direct branch below and its result is returned
                    // here.
                    return this.m_STAInvoker.Call<bool>(wrapper);
                }
                else
                {
                    // The flag is disposed when the using block ends, also when the COMException
                    // below is thrown, so it spans exactly the forwarded call.
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        // IsValid turns false once Owner_Disposing has cleared the owner, so a
                        // client holding on to this object after disposal gets an exception
                        // instead of a null dereference.
                        if (this.IsValid)
                        {
                            // The public layer adds only thread marshalling, the flag and the
                            // validity check; the mapping to recorder stop types is in the
                            // internal implementation.
                            return ((IXaStopConditionInternal)this).Enabled;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The void wrapper takes the new value as its argument, and the generic
                    // argument must equal the property type for CreateDelegate to bind to the
                    // setter.
                    var wrapper = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<bool>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaStopCondition.set_Enabled");
                    // The value travels with the delegate, and the marshalled call enters this
                    // setter again and takes the direct branch.
                    this.m_STAInvoker.Call<bool>(wrapper, value);
                    return;
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            ((IXaStopConditionInternal)this).Enabled = value;
                            return;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Specifies the time limit of the stop condition.
        /// </summary>
        double IXaStopCondition.TimeLimit
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Same by-name binding as for Enabled; the string must name the TimeLimit
                    // accessor exactly.
                    var wrapper = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<double>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaStopCondition.get_TimeLimit");
                    return this.m_STAInvoker.Call<double>(wrapper);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            return ((IXaStopConditionInternal)this).TimeLimit;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var wrapper = (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<double>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaStopCondition.set_TimeLimit");
                    this.m_STAInvoker.Call<double>(wrapper, value);
                    return;
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            ((IXaStopConditionInternal)this).TimeLimit = value;
                            return;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Specifies the trigger rule for the stop condition.
        /// </summary>
        IXaTriggerRule IXaStopCondition.Trigger
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Same by-name binding, here for the Trigger accessor.
                    var wrapper = (STAInvoker.STACallWrapper<IXaTriggerRule>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<IXaTriggerRule>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaStopCondition.get_Trigger");
                    return this.m_STAInvoker.Call<IXaTriggerRule>(wrapper);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            // The internal getter looks the rule up again by the stored name on
                            // every call, so each read can return a different object.
                            return ((IXaStopConditionInternal)this).Trigger;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var wrapper = (STAInvoker.STACallWrapperVoid<IXaTriggerRule>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<IXaTriggerRule>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaStopCondition.set_Trigger");
                    this.m_STAInvoker.Call<IXaTriggerRule>(wrapper, value);
                    return;
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            ((IXaStopConditionInternal)this).Trigger = value;
                            return;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Specifies the trigger delay of the stop condition.
        /// </summary>
        double IXaStopCondition.TriggerDelay
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Same by-name binding, here for TriggerDelay.
                    var wrapper = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<double>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaStopCondition.get_TriggerDelay");
                    return this.m_STAInvoker.Call<double>(wrapper);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            return ((IXaStopConditionInternal)this).TriggerDelay;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var wrapper = (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<double>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaStopCondition.set_TriggerDelay");
                    this.m_STAInvoker.Call<double>(wrapper, value);
                    return;
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            ((IXaStopConditionInternal)this).TriggerDelay = value;
                            return;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Specifies the type of the stop condition.
        /// </summary>
        StopConditionType IXaStopCondition.Type
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Same by-name binding, here for Type.
                    var wrapper = (STAInvoker.STACallWrapper<StopConditionType>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<StopConditionType>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaStopCondition.get_Type");
                    return this.m_STAInvoker.Call<StopConditionType>(wrapper);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            // Also reports a type while the condition is disabled, taken from
                            // previousStopOption.
                            return ((IXaStopConditionInternal)this).Type;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var wrapper = (STAInvoker.STACallWrapperVoid<StopConditionType>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<StopConditionType>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaStopCondition.set_Type");
                    this.m_STAInvoker.Call<StopConditionType>(wrapper, value);
                    return;
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            ((IXaStopConditionInternal)this).Type = value;
                            return;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true, if the object is valid, false otherwise.
        /// </summary>
        private bool IsValid
        {
            // Validity means only that an owner is set. It says nothing about the state of the
            // owner itself.
            get { return (this.Owner != null); }
        }

        /// <summary>
        /// Handles the disposing handling with the owner object.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            // An owner that does not implement IDisposingProvider is never subscribed to, so such
            // an object stays valid until it is itself released.
            if ((this.Owner != null) && (this.Owner is IDisposingProvider))
            {
                ((IDisposingProvider)this.Owner).Disposing += new EventHandler(Owner_Disposing);
            }
        }

        /// <summary>
        /// Cleanup all references known by this class.
        /// </summary>
        /// <param name="sender">The owner firing the event.</param>
        /// <param name="e">Additional event parameters.</param>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)this.Owner).Disposing -= new EventHandler(Owner_Disposing);
            // Runs after the unsubscribe above, which still reads Owner; clearing it first would
            // make that cast dereference null. Once cleared, IsValid is false and InternalObject
            // returns null.
            this.Owner = null;
        }

        /// <summary>
        /// Returns the internal object.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            // Gives callers that know this interface the underlying recorder object; it is null
            // after the owner was disposed.
            get { return this.Owner; }
        }

        /// <summary>
        /// The owner of the object.
        /// </summary>
        private Common.MeasurementConfiguration.IRecorderStopCondition Owner { get; set; }

        /// <summary>
        /// The stop option that was active before the stop condition was disabled.
        /// </summary>
        private Common.MeasurementConfiguration.RecorderStopType previousStopOption = Common.MeasurementConfiguration.RecorderStopType.StopOnStop;

        /// <summary>
        /// Initialize all references
        /// </summary>
        /// <param name="owner">The owner of the object.</param>
        internal StopConditionAutomation(Common.MeasurementConfiguration.IRecorderStopCondition owner)
        {
            // Owner must be set before EstablishDisposingHandling, which reads it to subscribe to
            // Disposing.
            this.Owner = owner;
            EstablishDisposingHandling();
        }

        /// <summary>
        /// Specifies whether a measurement stops when the specified trigger occurs.
        /// </summary>
        bool IXaStopConditionInternal.Enabled
        {
            get
            {
                // Enabled is not stored separately; any stop type other than None counts as
                // enabled.
                return this.Owner.Type != Common.MeasurementConfiguration.RecorderStopType.None;
            }

            set
            {
                // Enabling only changes a disabled owner; an already enabled owner keeps its
                // current type.
                if (value == true)
                {
                    if (this.Owner.Type == Common.MeasurementConfiguration.RecorderStopType.None)
                    {
                        // If the condition was never disabled through this object, the field's
                        // initial value StopOnStop is used.
                        this.Owner.Type = previousStopOption;
                    }
                }
                else
                {
                    // The type is saved only when it is not already None, so disabling twice keeps
                    // the real type. Example: StopOnTrigger, disable, which saves StopOnTrigger
                    // and sets None; disable again, which leaves the saved value; enable, which
                    // restores StopOnTrigger.
                    if (this.Owner.Type != Common.MeasurementConfiguration.RecorderStopType.None)
                    {
                        previousStopOption = this.Owner.Type;
                    }

                    // Disabling always writes None to the owner, which is what the Enabled getter
                    // tests for.
                    this.Owner.Type = Common.MeasurementConfiguration.RecorderStopType.None;
                }
            }
        }

        /// <summary>
        /// Specifies the time limit of the stop condition.
        /// </summary>
        double IXaStopConditionInternal.TimeLimit
        {
            get
            {
                // A plain pass-through to the owner; no unit conversion happens here.
                return this.Owner.TimeLimit;
            }

            set
            {
                this.Owner.TimeLimit = value;
            }
        }

        /// <summary>
        /// Returns the trigger rule used as a stop condition.
        /// </summary>
        IXaTriggerRule IXaStopConditionInternal.Trigger
        {
            get
            {
                // The owner keeps only a rule name, which is resolved through the shared
                // MeasurementSignalList instance. The as cast yields null if the returned object
                // does not implement IXaTriggerRule.
                return MeasurementSignalList.Instance.MeasureDataManagementAccess.GetTriggerRuleForAutomation(this.Owner.SelectedTriggerRule) as IXaTriggerRule;
            }

            set
            {
                // Only the name is stored, so the getter resolves the rule again by that name
                // rather than returning the same object.
                this.Owner.SelectedTriggerRule = value.Name;
            }
        }

        /// <summary>
        /// Specifies the trigger delay of the stop condition.
        /// </summary>
        double IXaStopConditionInternal.TriggerDelay
        {
            get
            {
                // Read directly from the owner, also while the condition is disabled.
                return this.Owner.TriggerDelay;
            }

            set
            {
                this.Owner.TriggerDelay = value;
            }
        }

        /// <summary>
        /// Returns the type of the stop condition, also while it is disabled.
        /// </summary>
        StopConditionType IXaStopConditionInternal.Type
        {
            get
            {
                // StopCondition is the default result, so any stop type other than the two mapped
                // below is reported as StopCondition.
                StopConditionType result = StopConditionType.StopCondition;
                // While disabled, the owner's type is None, so the remembered option is reported
                // instead. Example: disabled while StopOnTrigger gives SpecifiedTrigger.
                Common.MeasurementConfiguration.RecorderStopType stopOption = this.Owner.Type == Common.MeasurementConfiguration.RecorderStopType.None ? previousStopOption : this.Owner.Type;
                if (Common.MeasurementConfiguration.RecorderStopType.StopOnStop == stopOption)
                {
                    result = StopConditionType.StopCondition;
                }
                else if (Common.MeasurementConfiguration.RecorderStopType.StopOnTrigger == stopOption)
                {
                    result = StopConditionType.SpecifiedTrigger;
                }

                return result;
            }

            set
            {
                // The setter first records the choice in previousStopOption, so the choice
                // survives while the condition is disabled.
                if (value == StopConditionType.StopCondition)
                {
                    this.previousStopOption = Common.MeasurementConfiguration.RecorderStopType.StopOnStop;
                }
                else if (StopConditionType.SpecifiedTrigger == value)
                {
                    this.previousStopOption = Common.MeasurementConfiguration.RecorderStopType.StopOnTrigger;
                }
                else
                {
                    // Any other value throws before the owner or previousStopOption is changed.
                    throw new ArgumentOutOfRangeException();
                }

                // An enabled owner gets the new type at once. A disabled owner stays at None.
                // Example: disabled, then set to SpecifiedTrigger, which leaves the owner at None;
                // enabling later writes StopOnTrigger.
                if (this.Owner.Type != Common.MeasurementConfiguration.RecorderStopType.None)
                {
                    this.Owner.Type = this.previousStopOption;
                }
            }
        }
    }
}
