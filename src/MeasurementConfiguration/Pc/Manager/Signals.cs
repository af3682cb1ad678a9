using System;

using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Collections;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager
{
  /// <summary>
  /// Collection containing signals of a measurement
  /// </summary>
  internal class Signals : MonitoredCollection<ISignalInternal>, ISignalsInternal
  {
    private bool autoDispose = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="Signals"/> class.
    /// </summary>
    public Signals()
      : base()
    { }

    /// <summary>
    /// Indicates whether to remove and dispose signals implementing IDisposable when removing
    /// </summary>
    public bool AutoDispose
    {
      set
      {
        this.autoDispose = value;
      }
    }

    /// <summary>
    /// Triggers disposal of removed signals
    /// </summary>
    protected override void ItemRemoved(ISignalInternal signal)
    {
      // Only when AutoDispose is on and the signal is IDisposable. Removing listeners are raised
      // before Dispose so they still see a live signal.
      if (this.autoDispose && signal is IDisposable)
      {
        (signal as Signal).RaiseSignalRemoving();

        (signal as IDisposable).Dispose();
      }
    }

    #region ISignals Members

    System.Collections.Generic.IEnumerator<ISignal> System.Collections.Generic.IEnumerable<ISignal>.GetEnumerator()
    {
      foreach (ISignal signal in this)
      {
        yield return signal;
      }
    }

    /// <summary>
    /// Accepts only an integer index. Strings are rejected, and any SystemException (such as a bad
    /// cast or an out-of-range index) is reported as ArgumentException.
    /// </summary>
    public ISignal Item(object item)
    {
      try
      {
        if (item is string)
          throw new ArgumentException();

        return this[(int)item];
      }
      catch (SystemException)
      {
        throw new ArgumentException();
      }
    }
    #endregion
  }
}
