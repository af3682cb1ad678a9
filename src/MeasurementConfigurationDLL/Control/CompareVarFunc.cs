/*
 * Delegate that compares two VariableInfo values and returns an int result.
 */
namespace torneTec.MeasurementConfiguration.Control
{
    internal delegate int CompareVarFunc(VariableInfo v1, VariableInfo v2);
}
