/*
 * Exposes a single sample count trigger to COM automation clients. Each
 * IXaMeasurementSampleCountTrigger member first lets the STAInvoker hand the call to another
 * thread if needed, and such a call re-enters the same member. Otherwise the member runs inside an
 * AutomationFlag scope, checks that the owning trigger still exists and forwards to the
 * IXaMeasurementSampleCountTriggerInternal member. Reads on the internal side return the trigger's
 * values directly. Writes and Remove first call TriggerAutomation.ThrowExceptionWhenActive. When
 * the trigger raises Disposing the owner reference is cleared, and later public calls throw a
 * COMException.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
  /// <summary>
  /// Automation object for representing a sample count trigger.
  /// </summary>
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IXaMeasurementSampleCountTrigger))]
  public class SampleCountTriggerAutomation : IXaMeasurementSampleCountTrigger, IInternalObjectProvider, IXaMeasurementSampleCountTriggerInternal
  {
    /// <summary>
    /// Shared by every member: InvokeRequired decides whether a call is handed over, and Call runs
    /// the wrapper there.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementSampleCountTrigger.Enabled"/>
    /// </summary>
    bool IXaMeasurementSampleCountTrigger.Enabled
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapper<bool> staCallWrapper = new STAInvoker.STACallWrapper<bool>(() => ((IXaMeasurementSampleCountTrigger)this).Enabled);
          return this.m_STAInvoker.Call<bool>(staCallWrapper);
        }
        else
        {
          using (new AutomationFlag(true))
          {
            if (IsValid)
            {
              return ((IXaMeasurementSampleCountTriggerInternal)this).Enabled;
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
          // The lambda assigns through the public interface, so the handed-over call re-enters
          // this setter with the same value and then takes the direct path.
          STAInvoker.STACallWrapperVoid<bool> staCallWrapper = new STAInvoker.STACallWrapperVoid<bool>(enabled => ((IXaMeasurementSampleCountTrigger)this).Enabled = enabled);
          this.m_STAInvoker.Call<bool>(staCallWrapper, value);
          // The return keeps the assignment below from running a second time on the calling
          // thread.
          return;
        }
        // The flag scope covers the validity check and the forwarded assignment, and it is
        // released even when either of them throws.
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            ((IXaMeasurementSampleCountTriggerInternal)this).Enabled = value;
          }
          else
          {
            // This is reached only after the owner has raised Disposing, or when the object was
            // built with a null trigger.
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementSampleCountTrigger.Name"/>
    /// </summary>
    string IXaMeasurementSampleCountTrigger.Name
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapper<string> staCallWrapper = new STAInvoker.STACallWrapper<string>(() => ((IXaMeasurementSampleCountTrigger)this).Name);
          return this.m_STAInvoker.Call<string>(staCallWrapper);
        }
        else
        {
          using (new AutomationFlag(true))
          {
            if (IsValid)
            {
              return ((IXaMeasurementSampleCountTriggerInternal)this).Name;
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
          STAInvoker.STACallWrapperVoid<string> staCallWrapper = new STAInvoker.STACallWrapperVoid<string>(name => ((IXaMeasurementSampleCountTrigger)this).Name = name);
          this.m_STAInvoker.Call<string>(staCallWrapper, value);
          return;
        }
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            ((IXaMeasurementSampleCountTriggerInternal)this).Name = value;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementSampleCountTrigger.SampleCount"/>
    /// </summary>
    int IXaMeasurementSampleCountTrigger.SampleCount
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapper<int> staCallWrapper = new STAInvoker.STACallWrapper<int>(() => ((IXaMeasurementSampleCountTrigger)this).SampleCount);
          return this.m_STAInvoker.Call<int>(staCallWrapper);
        }
        else
        {
          using (new AutomationFlag(true))
          {
            if (IsValid)
            {
              return ((IXaMeasurementSampleCountTriggerInternal)this).SampleCount;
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
          STAInvoker.STACallWrapperVoid<int> staCallWrapper = new STAInvoker.STACallWrapperVoid<int>(sampleCount => ((IXaMeasurementSampleCountTrigger)this).SampleCount = sampleCount);
          this.m_STAInvoker.Call<int>(staCallWrapper, value);
          return;
        }
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            ((IXaMeasurementSampleCountTriggerInternal)this).SampleCount = value;
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementSampleCountTrigger.Remove"/>
    /// </summary>
    void IXaMeasurementSampleCountTrigger.Remove()
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapperVoid staCallWrapper = new STAInvoker.STACallWrapperVoid(((IXaMeasurementSampleCountTrigger)this).Remove);
        this.m_STAInvoker.Call(staCallWrapper);
        return;
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          ((IXaMeasurementSampleCountTriggerInternal)this).Remove();
        }
        else
        {
          throw new COMException("Object is invalid.");
        }
      }
    }

    private bool IsValid
    {
      get { return Owner != null; }
    }

    private void EstablishDisposingHandling()
    {
      // The handler is attached only for triggers that implement IDisposingProvider; for any other
      // trigger, Owner stays set and IsValid stays true.
      if ((Owner != null) && (Owner is IDisposingProvider))
        ((IDisposingProvider)Owner).Disposing += Owner_Disposing;
    }

    /// <summary>
    /// The handler is detached before Owner is cleared, because the cast needs the still-set
    /// reference.
    /// </summary>
    private void Owner_Disposing(object sender, EventArgs e)
    {
      ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
      Owner = null;
    }

    object IInternalObjectProvider.InternalObject
    {
      get { return Owner; }
    }

    /// <summary>
    /// Other code in the assembly can read it, but only the constructor and Owner_Disposing can set
    /// it.
    /// </summary>
    internal SampleCountTrigger Owner { get; private set; }

    internal SampleCountTriggerAutomation(SampleCountTrigger owner)
    {
      Owner = owner;
      EstablishDisposingHandling();
    }

    int IXaMeasurementSampleCountTriggerInternal.SampleCount
    {
      get
      {
        return Owner.SampleCount;
      }
      set
      {
        // The check comes before the assignment, so if it throws, the trigger keeps its old sample
        // count.
        TriggerAutomation.ThrowExceptionWhenActive(Owner);

        Owner.SampleCount = value;
      }
    }

    bool IXaMeasurementSampleCountTriggerInternal.Enabled
    {
      get
      {
        return Owner.Enabled;
      }
      set
      {
        // This setter follows the same rule as SampleCount: the activity check runs before the
        // trigger is changed.
        TriggerAutomation.ThrowExceptionWhenActive(Owner);

        Owner.Enabled = value;
      }
    }

    string IXaMeasurementSampleCountTriggerInternal.Name
    {
      get
      {
        return Owner.Name;
      }
      set
      {
        TriggerAutomation.ThrowExceptionWhenActive(Owner);

        Owner.Name = value;
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementSampleCountTrigger.Remove"/>
    /// </summary>
    public void Remove()
    {
      TriggerAutomation.ThrowExceptionWhenActive(Owner);
      Owner.Remove();
    }
  }
}
