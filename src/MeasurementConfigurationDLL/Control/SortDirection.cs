/*
 * Sort states; since None is zero, a default-initialized value means unsorted.
 */
namespace torneTec.MeasurementConfiguration.Control
{
    internal enum SortDirection
    {
        None = 0,
        Ascending = 1,
        Descending = 2
    }
}
