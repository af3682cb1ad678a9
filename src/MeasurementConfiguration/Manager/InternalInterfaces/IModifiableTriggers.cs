using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Interface for <see cref="Triggers"/> class.
    /// </summary>
    internal interface IModifiableTriggers : ITriggers
    {
        /// <summary>
        /// Adds a trigger to the triggers.
        /// </summary>
        /// <param name="trigger">Trigger to add.</param>
        void Add(ITrigger trigger);

        /// <summary>
        /// Removes a trigger from the triggers.
        /// </summary>
        /// <param name="index">Index of the trigger to remove.</param>
        void Remove(int index);

        /// <summary>
        /// Removes all triggers from the triggers.
        /// </summary>
        void RemoveAll();
    }
}
