/*
 * Raises Disposing; VariableMappingsAutomationMP listens to it and clears its owner reference when
 * it fires.
 */
using System;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    internal interface IDisposingProvider
    {
        event EventHandler Disposing;
    }
}
