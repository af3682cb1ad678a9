/*
 * Declares the write operations on platform triggers, each addressed by a trigger id string: add,
 * remove, rename, and setting delay, condition, an optional timeout, validity and the defines.
 */
using System.Collections.Generic;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    internal interface IDomainPlatformTriggersModification
    {
        void Add(string id, string name);
        void Remove(string id);

        void Rename(string id, string newName);
        void SetDelay(string id, double delay);
        void SetCondition(string id, string condition);
        void SetTimeout(string id, double? timeout);
        void SetValidity(string id, bool isValid);

        void UpdateDefines(string id, IReadOnlyCollection<DefineDto> defines);
    }
}
