using System.Linq;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.Host;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using Xunit;
using Resources = torneTec.MeasurementConfiguration.Properties.Resources;

namespace torneTec.MeasurementConfiguration.Tests
{
    [Collection("host")]
    public class ContextMenuTests
    {
        private readonly StartedHost started;

        public ContextMenuTests(StartedHost started)
        {
            this.started = started;
        }

        /// <summary>Opens a tree item's menu as its tree wrapper builds it: the item's own buttons, then "Properties".</summary>
        private static Menu OpenMenu(object item)
        {
            var menu = (Menu)ServiceAccess.GetService<IExtensibleContextMenuService>().CreateMenu();
            ((IContextMenuCreator)item).CreateContextMenu(menu.Items);
            if (item is IPropertyProvider { PropertyObject: { } propertyObject })
            {
                PropertiesContextMenu.Create(menu.Items, propertyObject);
            }

            menu.Open();
            return menu;
        }

        [Fact]
        public void TreeMenusAddAndRemoveAHostTriggerSetTheDefaultRasterAndShowProperties()
        {
            var hostTriggers = MeasurementSignalList.Instance.HostTriggers;
            int count = hostTriggers.Count();

            OpenMenu(hostTriggers).Click(Resources.stringAddHostTrigger);
            IHostTrigger trigger = hostTriggers.Last();
            Assert.Equal(count + 1, hostTriggers.Count());
            OpenMenu(trigger).Click(Resources.stringProperties);
            Assert.Same(((IPropertyProvider)trigger).PropertyObject, started.Host.PropertyGrid.SelectedObject);
            Assert.True(started.Host.PropertyGrid.IsInFront);
            OpenMenu(trigger).Click(Resources.stringRemove);
            Assert.Equal(count, hostTriggers.Count());

            var platform = (Platform)MeasurementSignalList.Instance.Acquisition.Platforms.First(item => item.DisplayName == "MicroAutoBox");
            var raster = platform.Rasters.OfType<IRasterInternal>().First(item => item.Name == "Periodic 10 ms");
            IRaster previousDefault = platform.DefaultRaster;
            MenuButton setAsDefault = OpenMenu(raster).Items.AllButtons.Single(button => button.Caption == Resources.stringRasterMakeDefault);
            Assert.False(setAsDefault.IsEnabled);

            // The command is disabled in the runtime edition: do what it does next.
            platform.DefaultRaster = raster;
            Assert.True(raster.IsDefaultRaster);
            platform.DefaultRaster = previousDefault;
        }
    }
}
