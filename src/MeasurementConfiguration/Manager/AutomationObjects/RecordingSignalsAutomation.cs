/*
 * Exposes a recorder's signal list to COM automation clients. Each IXaRecordingSignals member
 * first asks the STAInvoker whether the call must be handed to another thread. If so, it calls
 * itself again through a wrapper. Otherwise it runs inside an AutomationFlag scope, checks that
 * the owning recorder is still present and forwards to the matching IXaRecordingSignalsInternal
 * member. Those internal members resolve index arguments through GetSignalByIndex, check the
 * recorder state, change the recorder and wrap results in new SignalAutomation objects. The owner
 * reference is cleared when the owner raises Disposing, and from then on the public members throw
 * a COMException.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.LegacyVarDescInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;

using torneTec.MeasurementConfiguration.Manager.Recording;
using System.Collections;


namespace torneTec.MeasurementConfiguration.Manager.Automation
{
  /// <summary>
  /// ComDefaultInterface makes IXaRecordingSignals the interface COM clients get by default, while
  /// the internal interface stays reachable through a cast.
  /// </summary>
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IXaRecordingSignals))]
  public class RecordingSignalsAutomation : IXaRecordingSignals, IInternalObjectProvider, IXaRecordingSignalsInternal
  {
    /// <summary>
    /// Shared by all members: InvokeRequired decides whether a call must be handed over, and Call
    /// runs the wrapper and hands back its result.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.Count"/>
    /// </summary>
    int IXaRecordingSignals.Count
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          // The wrapper reads this same property through the interface, so the handed-over call
          // enters this getter again and takes the else branch.
          STAInvoker.STACallWrapper<int> staCallWrapper = new STAInvoker.STACallWrapper<int>(() => ((IXaRecordingSignals)this).Count);
          return this.m_STAInvoker.Call<int>(staCallWrapper);
        }
        else
        {
          // The using block releases the flag even when the forwarded member or the validity check
          // throws.
          using (new AutomationFlag(true))
          {
            if (IsValid)
            {
              return ((IXaRecordingSignalsInternal)this).Count;
            }
            else
            {
              // Owner is null only after the owner's Disposing event, so a stale automation object
              // fails here instead of inside the internal member.
              throw new COMException("Object is invalid.");
            }
          }
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.Contains"/>
    /// </summary>
    bool IXaRecordingSignals.Contains(object SignalDefinition)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        // The method group is this explicit interface member itself, so the handed-over call
        // re-enters this method with the same argument.
        STAInvoker.STACallWrapper<bool, object> staCallWrapper = new STAInvoker.STACallWrapper<bool, object>(((IXaRecordingSignals)this).Contains);
        return this.m_STAInvoker.Call<bool, object>(staCallWrapper, SignalDefinition);
      }
      else
      {
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaRecordingSignalsInternal)this).Contains(SignalDefinition);
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.GetEnumerator"/>
    /// </summary>
    IEnumerator IXaRecordingSignals.GetEnumerator()
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapper<IEnumerator> staCallWrapper = new STAInvoker.STACallWrapper<IEnumerator>(((IXaRecordingSignals)this).GetEnumerator);
        return this.m_STAInvoker.Call<IEnumerator>(staCallWrapper);
      }
      else
      {
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaRecordingSignalsInternal)this).GetEnumerator();
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.GetRecordedEnabled"/>
    /// </summary>
    bool IXaRecordingSignals.GetRecordedEnabled(object Index)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapper<bool, object> staCallWrapper = new STAInvoker.STACallWrapper<bool, object>(((IXaRecordingSignals)this).GetRecordedEnabled);
        return this.m_STAInvoker.Call<bool, object>(staCallWrapper, Index);
      }
      else
      {
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaRecordingSignalsInternal)this).GetRecordedEnabled(Index);
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.Insert"/>
    /// </summary>
    void IXaRecordingSignals.Insert(IXaMeasurementSignal Signal)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapperVoid<IXaMeasurementSignal> staCallWrapper = new STAInvoker.STACallWrapperVoid<IXaMeasurementSignal>(((IXaRecordingSignals)this).Insert);
        this.m_STAInvoker.Call<IXaMeasurementSignal>(staCallWrapper, Signal);
        // Without this return the body below would run a second time on the calling thread after
        // the handed-over call had already done the work.
        return;
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          ((IXaRecordingSignalsInternal)this).Insert(Signal);
        }
        else
        {
          throw new COMException("Object is invalid.");
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.Item"/>
    /// </summary>
    IXaMeasurementSignal IXaRecordingSignals.Item(object Index)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapper<IXaMeasurementSignal, object> staCallWrapper = new STAInvoker.STACallWrapper<IXaMeasurementSignal, object>(((IXaRecordingSignals)this).Item);
        return this.m_STAInvoker.Call<IXaMeasurementSignal, object>(staCallWrapper, Index);
      }
      else
      {
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaRecordingSignalsInternal)this).Item(Index);
          }
          else
          {
            throw new COMException("Object is invalid.");
          }
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.Remove"/>
    /// </summary>
    void IXaRecordingSignals.Remove(object Index)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapperVoid<object> staCallWrapper = new STAInvoker.STACallWrapperVoid<object>(((IXaRecordingSignals)this).Remove);
        this.m_STAInvoker.Call<object>(staCallWrapper, Index);
        return;
      }

      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          ((IXaRecordingSignalsInternal)this).Remove(Index);
        }
        else
        {
          throw new COMException("Object is invalid.");
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.RemoveAll"/>
    /// </summary>
    void IXaRecordingSignals.RemoveAll()
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapperVoid staCallWrapper = new STAInvoker.STACallWrapperVoid(((IXaRecordingSignals)this).RemoveAll);
        this.m_STAInvoker.Call(staCallWrapper);
        return;
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          ((IXaRecordingSignalsInternal)this).RemoveAll();
        }
        else
        {
          throw new COMException("Object is invalid.");
        }
      }
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.SetRecordedEnabled"/>
    /// </summary>
    void IXaRecordingSignals.SetRecordedEnabled(object Index, bool Enabled)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapperVoid<object, bool> staCallWrapper = new STAInvoker.STACallWrapperVoid<object, bool>(((IXaRecordingSignals)this).SetRecordedEnabled);
        this.m_STAInvoker.Call<object, bool>(staCallWrapper, Index, Enabled);
        return;
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          ((IXaRecordingSignalsInternal)this).SetRecordedEnabled(Index, Enabled);
        }
        else
        {
          throw new COMException("Object is invalid.");
        }
      }
    }

    /// <summary>
    /// True until Owner_Disposing clears the owner, or from the start if the constructor was given
    /// null.
    /// </summary>
    private bool IsValid
    {
      get { return Owner != null; }
    }

    /// <summary>
    /// The handler is attached only when the owner implements IDisposingProvider; for any other
    /// owner, Owner is never cleared and IsValid stays true.
    /// </summary>
    private void EstablishDisposingHandling()
    {

      if ((Owner != null) && (Owner is IDisposingProvider))
        ((IDisposingProvider)Owner).Disposing += Owner_Disposing;
    }

    /// <summary>
    /// The handler is detached before Owner is cleared because the cast needs the still-set
    /// reference. Afterwards every public member throws a COMException.
    /// </summary>
    private void Owner_Disposing(object sender, EventArgs e)
    {
      ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
      Owner = null;
    }

    /// <summary>
    /// Returns the underlying recorder, or null once it has been disposed.
    /// </summary>
    object IInternalObjectProvider.InternalObject
    {
      get { return Owner; }
    }


    /// <summary>
    /// Set only in the constructor and cleared only by Owner_Disposing.
    /// </summary>
    private IRecorder Owner { get; set; }

    internal RecordingSignalsAutomation(IRecorder owner)
    {
      this.Owner = owner;
      this.EstablishDisposingHandling();
    }

    /// <summary>
    /// Picks the exception from the argument's runtime type. An int index such as 5 on a list of
    /// three signals gives IndexOutOfRangeException, as do short, ushort and uint. Anything else
    /// that failed to resolve, such as a string or a signal object, gives
    /// ArgumentOutOfRangeException. The method always throws.
    /// </summary>
    private static void ThrowAppropriateException(object index)
    {
      if ((index is short) || (index is int) ||
          (index is ushort) || (index is uint))
      {
        throw new IndexOutOfRangeException();
      }
      throw new ArgumentOutOfRangeException();
    }

    /// <summary>
    /// Resolves an index argument in one of four ways. An automation signal is resolved to its
    /// SignalObject. A variable identifier is resolved by recursing with its SPPath string. An int
    /// from 0 to Count-1 is resolved by position. A string is deserialized as an identifier and
    /// looked up in the global MeasurementSignalList. Other types, and ints out of range, give
    /// null; with 3 signals the index 3 fails the guard.
    /// </summary>
    internal ISignalInternal GetSignalByIndex(object obj)
    {
      ISignal GetSignalByConnection(string connection)
      {
        // Deserializes the connection string into a SignalIdentifier with the identifier
        // serializer from the IVariablesManagement service.
        SignalIdentifier signalFromIdentifier = ServiceAccess.GetService<IVariablesManagement>().IdentifierSerializer.Deserialize(connection);

        return MeasurementSignalList.Instance.FindSignal(signalFromIdentifier);
      }

      // The cast to Signals supplies the indexer and Contains used below; if Owner.Signals has
      // another type, the cast throws InvalidCastException.
      var signals = (Signals)Owner.Signals;
      ISignal signal = obj switch
      {
        torneTec.ControlDesk.MeasurementConfigurationInterfaces.IAutomationSignalInternal signalAutomation 
         => signalAutomation.SignalObject,

        IXaVariableIdentifier xaVariable 
         => GetSignalByIndex(xaVariable.SPPath),

        int num when (num >= 0 && num < signals.Count) 
         => signals[num],

        string connection 
         => GetSignalByConnection(connection),

        _ 
         => null
      };

      // Only signals that belong to this recorder are returned. A signal that was found globally
      // but is not recorded here, or that is not an ISignalInternal, yields null.
      return (!signals.Contains(signal as ISignalInternal)) ? null : signal as ISignalInternal;
    }


    /// <summary>
    /// True exactly when GetSignalByIndex resolves the argument to one of this recorder's signals.
    /// </summary>
    bool IXaRecordingSignalsInternal.Contains(object signalDefinition)
    {
      ISignal signal = this.GetSignalByIndex(signalDefinition);
      return (signal != null);
    }

    int IXaRecordingSignalsInternal.Count
    {
      // Reads the owner's list directly and checks neither the recorder's activity nor its state.
      get { return Owner.Signals.Count; }
    }

    IEnumerator IXaRecordingSignalsInternal.GetEnumerator()
    {
      // Each element of the owner's list is turned into a new SignalAutomation; an element that is
      // not an ISignalInternal becomes null.
      return new AutomationEnumerator(Owner.Signals,
                                      delegate(object obj) { return GetAutomationSignal(obj as ISignalInternal); });
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.Insert"/>
    ///  </summary>
    void IXaRecordingSignalsInternal.Insert(IXaMeasurementSignal signalAutomation)
    {
      // Insert needs the recorder to be active for every owner type, and also Stopped when the
      // owner reports a state. Remove and the other members below check activity only for owners
      // that report a state.
      if (!Owner.IsActive || ((this.Owner is IRecorderStateReceiver) && (((IRecorderStateReceiver)Owner).State != RecorderState.Stopped)))
      {
        throw new InvalidOperationException();
      }

      // Only automation signals that implement IAutomationSignalInternal carry an underlying
      // signal. Any other object, or null, ends in ArgumentOutOfRangeException.
      ISignal signal = (signalAutomation as torneTec.ControlDesk.MeasurementConfigurationInterfaces.IAutomationSignalInternal)?.SignalObject;
      if (signal == null)
      {
        throw new ArgumentOutOfRangeException();
      }

      // The signal's origin is cast to ISignalOriginInternal to reach its variable. A variable
      // that Recorder.IsRecordable rejects gives ArgumentException.
      if (!Recorder.IsRecordable(((ISignalOriginInternal)signal.Origin).Variable))
      {
        throw new ArgumentException();
      }

      Owner.AddSignal(signal);
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.Item"/>
    ///  </summary>
    IXaMeasurementSignal IXaRecordingSignalsInternal.Item(object index)
    {
      ISignalInternal signal = GetSignalByIndex(index);
      if (signal == null)
      {
        // ThrowAppropriateException always throws, so the return below only runs with a resolved
        // signal.
        ThrowAppropriateException(index);
      }

      return GetAutomationSignal(signal);
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.Remove"/>
    ///  </summary>
    void IXaRecordingSignalsInternal.Remove(object index)
    {
      // Removal is refused for an owner that reports a state unless it is active and Stopped; an
      // owner without a state is not checked.
      if (Owner is IRecorderStateReceiver && (!Owner.IsActive || (((IRecorderStateReceiver)Owner).State != RecorderState.Stopped)))
      {
        throw new InvalidOperationException();
      }

      ISignal signal = GetSignalByIndex(index);
      if (signal == null)
      {
        ThrowAppropriateException(index);
      }

      Owner.RemoveSignal(signal);
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.RemoveAll"/>
    ///  </summary>
    void IXaRecordingSignalsInternal.RemoveAll()
    {
      if (Owner is IRecorderStateReceiver && (!Owner.IsActive || (((IRecorderStateReceiver)Owner).State != RecorderState.Stopped)))
      {
        throw new InvalidOperationException();
      }

      Owner.RemoveAllSignals();
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.SetRecordedEnabled"/>
    ///  </summary>
    void IXaRecordingSignalsInternal.SetRecordedEnabled(object index, bool enabled)
    {
      if (Owner is IRecorderStateReceiver && (!Owner.IsActive || (((IRecorderStateReceiver)Owner).State != RecorderState.Stopped)))
      {
        throw new InvalidOperationException();
      }

      ISignal signal = GetSignalByIndex(index);
      if (signal == null)
      {
        // Unlike Item and Remove, this always throws ArgumentOutOfRangeException for an unresolved
        // index, whatever the index's type.
        throw new ArgumentOutOfRangeException();
      }
      // The recorded flag is stored per signal origin on the owner, not on the signal object.
      Owner.SetOriginRecorded(signal.Origin, enabled);
    }

    /// <summary>
    /// <see cref="torneTec.ToolAutomation.ControlDeskNG.IXaRecordingSignals.GetRecordedEnabled"/>
    ///  </summary>
    bool IXaRecordingSignalsInternal.GetRecordedEnabled(object index)
    {
      if (Owner is IRecorderStateReceiver && (!Owner.IsActive || (((IRecorderStateReceiver)Owner).State != RecorderState.Stopped)))
      {
        throw new InvalidOperationException();
      }

      ISignal signal = GetSignalByIndex(index);
      if (signal == null)
      {
        throw new ArgumentOutOfRangeException();
      }
      return Owner.GetOriginRecorded(signal.Origin);
    }

    /// <summary>
    /// Creates a new wrapper on every call, so two Item calls for the same signal return distinct
    /// objects; null input gives null.
    /// </summary>
    private static IXaMeasurementSignal GetAutomationSignal(ISignalInternal signal)
    {
      IXaMeasurementSignal automationSignal = null;
      if (signal != null)
        automationSignal = new SignalAutomation(signal);
      return automationSignal;
    }
  }
}
