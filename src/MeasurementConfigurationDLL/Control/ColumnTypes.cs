/*
 * Seven column kinds, from Rasters to Recorded, used by the control code.
 */
namespace torneTec.MeasurementConfiguration.Control
{
    internal enum ColumnTypes
    {
        Rasters,
        Type,
        Connected,
        Active,
        Name,
        Platform,
        Recorded
    }
}
