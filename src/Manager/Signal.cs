/*
 * Represents one variable measured in one raster. The constructor registers the object with its
 * origin and its raster. When the origin has a VO, it also gets a signal buffer from the origin
 * and subscribes to that buffer's value-change connection point. Consumers subscribe to
 * SignalRemoving, and each add or remove rebuilds the Clients array from the delegate's invocation
 * list; every usage property is computed from that array. Remove and Replace notify the global
 * signal list before and after detaching from origin and raster. Dispose releases the origin link,
 * the connection point and the buffer, then raises Disposing.
 */
using torneTec.Common.Types.ExtensionMethods.ValueTypesExtension;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.COORDINAOTRINTERFACESLib2;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace torneTec.MeasurementConfiguration.Manager;

[ComSourceInterfaces(typeof(ISignalComEvents))]
internal class Signal : IDisposable, ISignalModification, ISignalUsage, ISignalEvents, ISignalInternal, ISignal,
    INotifyPropertyChanged, IDisposingProvider, _OnVONotify
{
    /// <summary>
    /// Built on each read from the origin's variable identifier and the current raster's name.
    /// </summary>
    public SignalIdentifier SignalIdentifier => new(this.origin.VariableIdentifier, this.raster.Name);

    public Signal(ISignalOriginInternal origin, IRasterInternal raster)
    {
        this.origin = origin;
        this.raster = raster;
        // Registration with origin and raster happens before any buffer exists, and it happens
        // even when the origin has no VO.
        this.origin.Add(this);
        this.raster.AddSignal(this);
        if (origin.VO != null)
        {
            // The origin creates the buffer for this raster. If the result does not implement
            // ISignalBuffer2, signalBuffer and connectionPoint stay null, so no back-reference is
            // set and no Advise happens.
            this.signalBuffer = this.origin.CreateSignalBuffer(this.raster) as ISignalBuffer2;
            if (this.signalBuffer != null)
            {
                this.signalBuffer.Signal = this;
            }

            this.connectionPoint = this.signalBuffer as _OnVOValueChangeCCPoint;
            var iid = typeof(_OnVONotify).GUID;
            // Registers this object as the _OnVONotify sink; the cookie is kept so Dispose can
            // Unadvise.
            this.connectionPoint?.Advise(ref iid, this, 4000u, out this.cookie);
            ConnectionModificationNotifier.Instance.AskToRestart = true;
        }

        // The initial enable state follows the origin's Active flag.
        EnableSignal(this.origin.Active);
    }

    public void EnableSignal(bool enable)
    {
        // Only buffers that also implement _SignalBuffer can be toggled; for any other buffer, or
        // no buffer, the call does nothing.
        if (this.signalBuffer is _SignalBuffer buffer)
        {
            buffer.EnableSignal = enable.ToInt();
        }
    }

    /// <summary>
    /// Invokes the removal subscribers only, without the global list notifications or the detaching
    /// that Remove performs.
    /// </summary>
    public void RaiseSignalRemoving()
    {
        if (null != this.signalRemovingInternal)
        {
            this.signalRemovingInternal(this);
        }
    }

    /// <summary>
    /// Each subscriber's delegate Target is cast to ISignalEventsClient. A handler on an object not
    /// implementing it throws, and a static handler yields a null entry. Two subscribers give a
    /// two-element array, followed by a "Clients" change notification.
    /// </summary>
    private void UpdateClientsArray()
    {
        var clientCount = 0;

        if (null != this.signalRemovingInternal)
        {
            clientCount = this.signalRemovingInternal.GetInvocationList().Length;
        }

        this.clients = new ISignalEventsClient[clientCount];

        if (null != this.signalRemovingInternal)
        {
            var invocationList = this.signalRemovingInternal.GetInvocationList();

            for (var entryIndex = 0; entryIndex < clientCount; entryIndex++)
            {
                this.clients[entryIndex] = (ISignalEventsClient)invocationList[entryIndex].Target;
            }
        }

        this.RaisePropertyChanged("Clients");
    }

    /// <summary>
    /// Called after a client unsubscribes. If no counted clients remain and the origin is
    /// observable or not connected, the signal is queued with the notifier for checking.
    /// </summary>
    private void CheckSignalUse()
    {
        if (origin != null)
        {
            var observable = VoCoordinator.IsObservable(this.origin);

            if (!this.HasClients)
            {
                if (observable || !this.origin.IsConnected)
                {
                    ConnectionModificationNotifier.Instance.AddSignalToCheck(this);
                }
            }
        }
    }

    /// <summary>
    /// Recorders with automatic signal configuration enabled are not counted; a signal whose only
    /// client is such a recorder reports false.
    /// </summary>
    public bool HasClients => this.Clients.Any(c => !(c is IRecorder) || !((IRecorder)c).AutomaticSignalConfigurationEnabled);

    public override string ToString()
    {
        return $"{base.ToString()}: {this.Raster.Platform.DisplayName}, {this.Raster.Name}, {this.Origin.DisplayName}";
    }
    
    /// <summary>
    /// The null checks mean a second call skips the releases but still raises Disposing again.
    /// </summary>
    public void Dispose()
    {
        if (this.origin != null)
        {
            this.origin.Remove(this);
            this.origin = null;
        }
        
        if (this.connectionPoint != null)
        {
            this.connectionPoint.Unadvise(this.cookie);
            this.connectionPoint = null;
        }
        
        if (this.signalBuffer != null)
        {
            this.signalBuffer.Signal = null;
            this.signalBuffer = null;
        }

        this.raster = null;
        this.clients = null;
        
        this.Disposing?.Invoke(this, EventArgs.Empty);
    }

    ISignalOriginInternal ISignalInternal.Origin => this.origin;

    public ISignalOrigin Origin => this.origin;
    public IRaster Raster => this.raster;
    public ISignalUsage Usage => this;
    public object SignalBuffer => this.signalBuffer;
    public ISignalEventsClient[] Clients => this.clients;
    /// <summary>
    /// Any() is needed because All() alone would return true for an empty client list.
    /// </summary>
    public bool TemporaryUsage => this.Clients.Any() && this.Clients.All(client => client.Temporary);
    public void Remove()
    {
        // Removal is refused during measurement: the message is shown, then
        // InvalidOperationException is thrown.
        if (MeasurementSignalList.Instance.Acquisition.IsMeasuring)
        {
            var message = new RemoveSignalWhileMeasuring(this.Origin.DisplayName, this.origin.Platform.DisplayName,
                this.raster.Name);
            var retMessage = MessageHandlerAccess.MessageHandler.SubmitMessage(message);
            MessageHandlerAccess.MessageHandler.DisplayMessages(retMessage, null,
                Resources.stringDisplayModuleName);
            throw new InvalidOperationException();
        }

        // DeletingSignals stays true while the global list and the subscribers react to the
        // removal.
        ConnectionModificationNotifier.Instance.DeletingSignals = true;
        MeasurementSignalList.Instance.RaiseSignalRemoving(this);

        if (null != this.signalRemovingInternal)
        {
            this.signalRemovingInternal(this);
        }


        // additional cleanup for Signal
        this.origin.Remove(this);
        // The signal is dropped from the raster's collection only when that collection implements
        // ISignalsInternal.
        if (this.raster.Signals is ISignalsInternal signals)
            signals.Remove(this);
        // additional cleanup for Signal - End

        MeasurementSignalList.Instance.RaiseSignalRemoved(this);
        ConnectionModificationNotifier.Instance.DeletingSignals = false;
    }

    /// <summary>
    /// Custom accessors keep Clients in step with the subscriber list; removal also checks whether
    /// the signal is still used.
    /// </summary>
    public event SignalRemovingEventHandler SignalRemoving
    {
        add
        {
            this.signalRemovingInternal += value;
            this.UpdateClientsArray();
        }

        remove
        {
            this.signalRemovingInternal -= value;
            this.UpdateClientsArray();

            this.CheckSignalUse();
        }
    }

    /// <summary>
    /// Unlike Remove, there is no measuring check and SignalRemoving subscribers are not called.
    /// DeletingSignals is set only when SignalReplacing has subscribers.
    /// </summary>
    public void Replace(ISignal newSignal)
    {
        MeasurementSignalList.Instance.RaiseSignalRemoving(this);

        // replace old signal with new one
        if (null != this.SignalReplacing)
        {
            ConnectionModificationNotifier.Instance.DeletingSignals = true;
            this.SignalReplacing(this, newSignal);
            ConnectionModificationNotifier.Instance.DeletingSignals = false;
        }


        // additional cleanup of old signal
        this.origin.Remove(this);
        if (this.raster.Signals is ISignalsInternal signals)
            signals.Remove(this);
        // additional cleanup of old signal - End

        MeasurementSignalList.Instance.RaiseSignalRemoved(this);
    }

    public event SignalReplacingEventHandler SignalReplacing;

    /// <summary>
    /// The _OnVONotify callbacks from the buffer's connection point are accepted and ignored.
    /// </summary>
    public void OnPageChanged() { }
    public void OnRemoveVarDesc() { }
    public void OnReplace(object varNewRaster) { }
    public void OnValueChanged()
    {
    }
    /// <summary>
    /// The origin's own rasters are searched first, then the source platform's rasters, and the
    /// first name match wins. An unknown name, or an InvalidOperationException from SwitchSignal,
    /// surfaces as ArgumentException.
    /// </summary>
    public void SwitchRaster(string rasterName)
    {
        IEnumerable<IRaster> sources = this.origin.RasterContainer.Rasters;
        
        if (this.origin.RasterSourcePlatform != null)
        {
            sources = sources.Concat(this.origin.RasterSourcePlatform.Rasters);
        }

        var raster = sources.FirstOrDefault(r => r.Name == rasterName);
        if (raster == null)
        {
            throw new ArgumentException();
        }
        try
        {
            MeasurementSignalList.Instance.SwitchSignal(this, raster);
        }
        catch (InvalidOperationException)
        {
            throw new ArgumentException();
        }
    }

    public bool IsAutomationModuleInput => false;
    public bool IsCalculatedInput => this.Clients.Any(client => client.Type == SignalClientType.CalculatedInput);
    public bool IsMeasured => true;
    /// <summary>
    /// Each recorder client is asked whether it records this signal's origin.
    /// </summary>
    public bool IsRecorded => this.Clients.Any(client => (client is IRecorder) && ((IRecorder)client).GetOriginRecorded(this.Origin));
    public bool IsTriggerInput => this.Clients.Any(client => client.Type == SignalClientType.TriggerInput);
    public bool IsVisualized => this.Clients.Any(client => client.Type == SignalClientType.VisualizationInput);

    protected void RaisePropertyChanged(string propertyName)
    {
        if (null != this.PropertyChanged)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler Disposing;

    private ISignalOriginInternal origin;
    private IRasterInternal raster;
    private ISignalBuffer2 signalBuffer;
    private _OnVOValueChangeCCPoint connectionPoint;
    private uint cookie;
    /// <summary>
    /// Starts empty so that the usage properties work before anyone subscribes.
    /// </summary>
    private ISignalEventsClient[] clients = [];
    private SignalRemovingEventHandler signalRemovingInternal;

}
