/*
 * Holds a snapshot of a signal's platform, variable and raster names plus Active and Recorded
 * flags. Equality and hashing use only PlatformName, VariableName and RasterName, so two infos
 * that differ only in flags or display name are equal.
 */
using torneTec.Common.MeasurementConfiguration;
using System;

namespace torneTec.MeasurementConfiguration.Manager;

internal class SignalInfo
{
    public SignalInfo(ISignal signal)
    {
        this.PlatformName = signal.Origin.Platform.Name;
        this.PlatformDisplayName = signal.Origin.Platform.DisplayName;
        this.VariableName = signal.Origin.DisplayName;
        this.RasterName = signal.Raster.Name;
        this.Active = signal.Origin.Active;
    }

    /// <summary>
    /// Unlike the ISignal constructor, which copies Active from the origin and leaves Recorded
    /// false, this sets both flags to true.
    /// </summary>
    public SignalInfo()
    {
        this.Active = true;
        this.Recorded = true;
    }

    public string PlatformName { get; set; }

    public string PlatformDisplayName { get; set; }

    public string VariableName { get; set; }

    public string RasterName { get; set; }

    public bool Active { get; set; }

    public bool Recorded { get; set; }

    public override bool Equals(object obj)
    {
        return obj is SignalInfo signal &&
            this.Key.Equals(signal.Key);
    }

    public override int GetHashCode()
    {
        return this.Key.GetHashCode();
    }

    /// <summary>
    /// Tuple equality compares the three names componentwise, so null names match null names.
    /// </summary>
    private Tuple<string, string, string> Key
    {
        get { return Tuple.Create(this.PlatformName, this.VariableName, this.RasterName); }
    }
}
