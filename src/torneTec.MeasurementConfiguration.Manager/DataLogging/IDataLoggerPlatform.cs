/*
 * Wraps an acquisition platform as a data-logger platform node with its own context menu, which
 * DataLoggerPlatformContextMenu builds from this instance.
 */
using torneTec.Common.Accessors;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.DataLogging
{
    public class DataLoggerPlatform : IDataLoggerPlatform, IContextMenuCreator
    {
        public IPlatform AcquisitionPlatform { get; private set; }

        /// <summary>
        /// AcquisitionPlatform is set only here because its setter is private.
        /// </summary>
        public DataLoggerPlatform(IPlatform p)
        {
            AcquisitionPlatform = p;
        }

        public void CreateContextMenu(IExtensibleMenuItems items)
        {
            ContextMenus.DataLoggerPlatformContextMenu.Create(items, this);
        }
    }
}
