/*
 * Carries the platforms, rasters, triggers and signals used as the payload of copy-paste and
 * drag-drop. Each collection is created empty in the constructor and exposed only through its
 * interface type.
 */
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Helpers
{
    /// <summary>
    /// Used to copy-paste and drag-drop. Should contain all neccessary objects to create or update a configuration.
    /// </summary>
    internal class MeasurementDataObject : IMeasurementDataObject
    {
        /// <summary>
        /// The fields are readonly and the properties return these same instances, so callers fill
        /// the collections in place rather than replacing them.
        /// </summary>
        private readonly PlatformsCollection platformsCollection;
        private readonly RastersCollection rastersCollection;
        private readonly TriggersCollection triggersCollection;
        private readonly SignalsCollection signalsCollection;

        public MeasurementDataObject()
        {
            this.platformsCollection = new PlatformsCollection();
            this.rastersCollection = new RastersCollection();
            this.triggersCollection = new TriggersCollection();
            this.signalsCollection = new SignalsCollection();
        }

        public IPlatforms Platforms
        {
            get { return this.platformsCollection; }
        }

        public IRasters Rasters
        {
            get { return this.rastersCollection; }
        }

        public ITriggers Triggers
        {
            get { return this.triggersCollection; }
        }

        public ISignals Signals
        {
            get { return this.signalsCollection; }
        }
    }
}
