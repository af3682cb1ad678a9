/*
 * Builds one extensible context menu from a service, lets each creator add its entries to it in
 * the order given, and opens it at a screen point only if some creator added items. The UIElement
 * overload turns the current mouse position into screen coordinates and passes it to the point
 * overload.
 */
using System.Windows;
using System.Windows.Input;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.Types.Utilities;
using Visual = System.Windows.Media.Visual;

namespace torneTec.MeasurementConfiguration.Helpers
{
    internal static class ContextMenuHelper
    {
        public static void Show(UIElement parent, params IContextMenuCreator[] creators)
        {
            Point pos = Mouse.GetPosition(parent);

            Show(parent.PointToScreen(pos), creators);
        }

        public static void Show(Point pos, params IContextMenuCreator[] creators)
        {
            IExtensibleMenu contextMenu = ServiceAccess.GetService<IExtensibleContextMenuService>().CreateMenu();

            foreach (IContextMenuCreator creator in creators)
            {
                creator.CreateContextMenu(contextMenu.Items);
            }

            // An empty menu is not opened, for example when no creators were passed or none added
            // any entries.
            if (contextMenu.Items.Count > 0)
            {
                contextMenu.Show(Application.Current.MainWindow, (int)pos.X, (int)pos.Y);
            }
        }
    }
}
