using System;
using System.Collections.Generic;
using System.Linq;

using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.DataLogging
{
    /// <summary>
    /// Data logger of a multiprocessor platform: it holds one member data logger on each sub-platform,
    /// and the signals of a sub-platform's variables are recorded by the member of that sub-platform.
    /// </summary>
    internal class MpDataLogger : DataLogger
    {
        private readonly List<DataLogger> dataLoggers = new List<DataLogger>();

        /// <param name="platform">The multiprocessor platform.</param>
        /// <param name="name">Name of the data logger.</param>
        /// <param name="members">Names of the member data loggers by sub-platform name; a sub-platform without an entry gets a new member.</param>
        /// <param name="rasterService">Raster service of the data logger.</param>
        /// <param name="additionalRasterProvider">Add / remove raster of the data logger.</param>
        public MpDataLogger(
            MpPlatform platform,
            string name,
            Dictionary<string, string> members,
            IRasterService rasterService,
            IAddRemoveRaster additionalRasterProvider)
            : base(platform, name, rasterService, additionalRasterProvider)
        {
            foreach (Platform subPlatform in platform.Platforms)
            {
                string memberName;
                if (!members.TryGetValue(subPlatform.Name, out memberName))
                {
                    memberName = Guid.NewGuid().ToString();
                }

                var member = (DataLogger)subPlatform.AddDataLogger(memberName);
                member.Parent = this;
                this.dataLoggers.Add(member);
            }

            AddRasters();
        }

        /// <summary>
        /// Gets the member data loggers, one per sub-platform.
        /// </summary>
        public IEnumerable<DataLogger> DataLoggers => this.dataLoggers;

        public override IEnumerable<ISignalOrigin> Origins
        {
            get { return base.Origins.Concat(this.dataLoggers.SelectMany(dl => dl.Origins)); }
        }

        /// <summary>
        /// Adds the signal to the member data logger of the variable's sub-platform.
        /// </summary>
        public override ISignalInternal AddSignal(string platform, string raster, string variable)
        {
            return this.dataLoggers.FirstOrDefault(member => member.Platform.DisplayName == platform)?.AddSignal(platform, raster, variable);
        }

        public override void Remove()
        {
            foreach (var member in this.dataLoggers.ToList())
            {
                member.Remove();
            }
            this.dataLoggers.Clear();

            base.Remove();
        }
    }
}
