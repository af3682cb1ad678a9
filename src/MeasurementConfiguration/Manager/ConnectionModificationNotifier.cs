/*
 * Tracks whether a connection modification is running. During that time it collects signals that
 * may have lost their clients. When the modification ends, it can offer to restart the measurement
 * and then remove the collected signals that are unused. The lazily created singleton must be
 * connected with Advise, which subscribes to a service's start and end events. Unadvise
 * unsubscribes and drops the singleton, so the next Instance call creates a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.Options;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager
{
  internal class ConnectionModificationNotifier
  {
    private static ConnectionModificationNotifier connectionModificationNotifier;
    /// <summary>
    /// This stays null when the service lacks the events interface; Unadvise then skips
    /// unsubscribing.
    /// </summary>
    private IConnectionModificationNotifierEvents connectionModificationNotifierEvents;
    private HashSet<ISignalInternal> signalsToCheck;

    public static ConnectionModificationNotifier Instance
    {
      get
      {
        if (ConnectionModificationNotifier.connectionModificationNotifier == null)
          ConnectionModificationNotifier.connectionModificationNotifier = new ConnectionModificationNotifier();
        return ConnectionModificationNotifier.connectionModificationNotifier;
      }
    }

    public bool AskToRestart { get; set; }

    public bool ConnectionModification { get; private set; }

    public bool DeletingSignals { get; set; }

    public ConnectionModificationNotifier()
    {
      this.ConnectionModification = false;
      this.DeletingSignals = false;
      this.signalsToCheck = new HashSet<ISignalInternal>();
    }

    public void Advise()
    {
      // The as cast yields null when the service does not implement the events interface, and in
      // that case no handlers are attached.
      this.connectionModificationNotifierEvents = ServiceAccess.GetService<IConnectionModificationNotifier>() as IConnectionModificationNotifierEvents;
      if (this.connectionModificationNotifierEvents == null)
        return;
      this.connectionModificationNotifierEvents.ConnectionModificationStarted += new ConnectionModificationEventHandler(this.StartModification);
      this.connectionModificationNotifierEvents.ConnectionModificationEnded += new ConnectionModificationEventHandler(this.EndModification);
    }

    public void Unadvise()
    {
      if (this.connectionModificationNotifierEvents != null)
      {
        this.connectionModificationNotifierEvents.ConnectionModificationStarted -= new ConnectionModificationEventHandler(this.StartModification);
        this.connectionModificationNotifierEvents.ConnectionModificationEnded -= new ConnectionModificationEventHandler(this.EndModification);
        this.connectionModificationNotifierEvents = null;
      }
      ConnectionModificationNotifier.connectionModificationNotifier = null;
    }

    /// <summary>
    /// The modification type is ignored; only the flag is set.
    /// </summary>
    public void StartModification(ConnectionModificationType type = ConnectionModificationType.Dynamic) => this.ConnectionModification = true;

    public void EndModification(ConnectionModificationType type = ConnectionModificationType.Dynamic)
    {
      this.ConnectionModification = false;
      // The restart prompt appears only when it was requested, a measurement is running and the
      // session is not automated. The flag is cleared first, so the same request prompts only
      // once; if no measurement is running, the flag stays set.
      if (this.AskToRestart && MeasurementSignalList.Instance.Acquisition.IsMeasuring && !AutomationFlag.IsAutomated)
      {
        this.AskToRestart = false;
        MeasurementSignalList.Instance.AskRestartMeasuring();
      }
      // The unused-signal check runs at the end of every modification, whether or not a restart
      // was offered.
      this.AskRemoveSignals();
    }

    public void AddSignalToCheck(ISignalInternal signal)
    {
      // Signals are collected only during a modification, not while this class is deleting
      // signals, and not while the experiment is closing. The HashSet ignores duplicates.
      if (!this.ConnectionModification || this.DeletingSignals || MeasurementSignalList.Instance.Serializer.ExperimentClosing)
        return;
      this.signalsToCheck.Add(signal);
    }

    public void RemoveSignalToCheck(ISignalInternal signal) => this.signalsToCheck.Remove(signal);

    public void AskRemoveSignals()
    {
      // A signal counts as unused when AffectedClients, given the whole set of checked signals,
      // yields no client.
      Func<ISignal, bool> predicate = sig => !MeasurementSignalList.Instance.AffectedClients(sig, this.signalsToCheck).Any<ISignalEventsClient>();
      IEnumerable<ISignal> signals = this.signalsToCheck.Where<ISignal>(predicate);
      if (signals.Any<ISignal>())
      {
        IVariableVisualizationOptionsChangedEvents service = ServiceAccess.GetService<IVariableVisualizationOptionsChangedEvents>();
        // The stored option is the default. The dialog overrides it unless asking is switched off
        // or the session is automated, and OK means remove.
        bool removeSignals = service.AutoremoveUnusedSignals;
        if (service.AskBeforeRemoveUnusedSignal && !AutomationFlag.IsAutomated)
        {
          RemoveSignalsForm removeSignalsForm = new RemoveSignalsForm();
          removeSignalsForm.StoreSettings = false;
          removeSignals = removeSignalsForm.ShowDialog() == System.Windows.Forms.DialogResult.OK;
          // When the user chooses to store the answer, it becomes the default and the dialog is
          // not shown again.
          if (removeSignalsForm.StoreSettings)
          {
            service.AutoremoveUnusedSignals = removeSignals;
            service.AskBeforeRemoveUnusedSignal = false;
          }
        }
        if (removeSignals)
        {
          // While this is true, AddSignalToCheck ignores new signals, so the removals below do not
          // feed back into the set.
          this.DeletingSignals = true;
          // OrderByDescending buffers the sequence before yielding, so the loop does not enumerate
          // signalsToCheck while signals are removed. The order follows InputDependencyComparer
          // applied to each signal's origin.
          foreach (ISignalInternal signalInternal in signals.OrderByDescending<ISignal, ISignalOrigin>(sig => sig.Origin, new InputDependencyComparer()))
          {
            // During a measurement, deletion is handed to the signal manager instead of removing
            // the signal at once.
            if (MeasurementSignalList.Instance.Acquisition.IsMeasuring)
              MeasurementSignalList.Instance.SignalManager.AddSignalToBeDeleted(signalInternal);
            else
              signalInternal.Remove();
          }
          this.DeletingSignals = false;
        }
      }
      // The set is cleared even when nothing was removed or the user declined, so every
      // modification starts empty.
      this.signalsToCheck.Clear();
    }
  }
}
