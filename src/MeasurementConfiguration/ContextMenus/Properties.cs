/*
 * Appends a Properties button to any context menu. When clicked, it shows the object, or the
 * object's own property object, in the property grid service.
 */
using Types = torneTec.Common.Types;
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;
using MeasurementConfiguration = torneTec.Common.MeasurementConfiguration;
using Control = torneTec.MeasurementConfiguration.Control;
using Utilities = torneTec.Common.Types.Utilities;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Visualization.PropertyGrid;
using torneTec.Common.Types.Utilities;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class PropertiesContextMenu
    {
        /// <summary>
        /// The icon bitmap is registered with the context menu service once, when the class is
        /// first used. Every menu then reuses the returned id.
        /// </summary>
        private static readonly string IconId = Utilities::ServiceAccess.GetService<ExtensibleContextMenus::IExtensibleContextMenuService>().AddBitmap(Common.ManagedResources.Resource.Properties_Icon);

        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, object propertiesObject)
        {
            // The count taken before adding is the index of the new button. For example, with 3
            // existing items, the separator goes at index 3.
            int previousMenuitemsCount = items.Count;
            ExtensibleContextMenus::IExtensibleMenuButton item = items.AddButton();
            item.Caption = Properties.Resources.stringProperties;
            // The button is disabled while no experiment is loaded.
            item.IsEnabled = ProjectExperiment.Instance.IsExperimentLoaded;
            item.IconId = IconId;
            item.HelpId = "MeasurementConfiguration.Properties";
            item.Execute = (_, _) =>
            {
                // If the object implements IPropertyProvider and its PropertyObject is not null,
                // the grid edits PropertyObject. Otherwise the grid edits the object itself.
                var objectToEdit = (propertiesObject as MeasurementConfiguration::IPropertyProvider)?.PropertyObject ?? propertiesObject;
                Utilities::ServiceAccess.GetService<IXGrid>().BringToFront();
                Utilities::ServiceAccess.GetService<IXGrid>().SetSelectedObject(objectToEdit, null);
            };
            // An empty menu gets no separator, because there is nothing above Properties to
            // separate it from.
            if (previousMenuitemsCount > 0)
            {
                items.SetSeparator(previousMenuitemsCount, true);
            }
        }
    }
}
