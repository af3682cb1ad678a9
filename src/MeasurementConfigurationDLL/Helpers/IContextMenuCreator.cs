/*
 * Contract for objects that add their entries to a given extensible menu item collection.
 */
using torneTec.Common.ExtensibleContextMenus;

namespace torneTec.MeasurementConfiguration.Helpers
{
    interface IContextMenuCreator
    {
        void CreateContextMenu(IExtensibleMenuItems items);
    }
}
