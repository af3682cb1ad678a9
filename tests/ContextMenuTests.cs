/*
 * Drives the measurement configuration's context menus the way the tool window builds them,
 * against the shared host. OpenMenu lets an item add its own buttons, appends a Properties entry
 * when the item has a property object, and opens the menu. The tests then click commands by their
 * resource captions or inspect whether buttons are enabled, and check the effect on the signal
 * list singleton and the host's property grid. Each test undoes its changes to the shared state:
 * it removes the host trigger and domain trigger it added, restores the previous default raster,
 * and turns the platform trigger feature flag off in a finally block.
 */
using System.Linq;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.Infrastructure.FeatureFlags;
using torneTec.Host;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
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

        /// <summary>Opens an item's menu as the tool window builds it: the item's own buttons, then "Properties" where it has a property object (tree items).</summary>
        private static Menu OpenMenu(object item)
        {
            // The menu comes from the extensible context menu service and is cast to the host's
            // Menu type so it can be opened and clicked.
            var menu = (Menu)ServiceAccess.GetService<IExtensibleContextMenuService>().CreateMenu();
            ((IContextMenuCreator)item).CreateContextMenu(menu.Items);
            // The property pattern matches only an IPropertyProvider whose PropertyObject is not
            // null and binds that object. Any other item gets no Properties entry.
            if (item is IPropertyProvider { PropertyObject: { } propertyObject })
            {
                PropertiesContextMenu.Create(menu.Items, propertyObject);
            }

            // The menu is returned open so callers can click a caption or inspect the buttons
            // directly.
            menu.Open();
            return menu;
        }

        [Fact]
        public void TreeMenusAddAndRemoveAHostTriggerSetTheDefaultRasterAndShowProperties()
        {
            var hostTriggers = MeasurementSignalList.Instance.HostTriggers;
            // Counting before and after keeps the test independent of host triggers that already
            // exist.
            int count = hostTriggers.Count();

            OpenMenu(hostTriggers).Click(Resources.stringAddHostTrigger);
            // The new trigger is taken as the last element, which relies on the add command
            // appending it.
            IHostTrigger trigger = hostTriggers.Last();
            Assert.Equal(count + 1, hostTriggers.Count());
            // Clicking Properties selects the trigger's property object in the host's property
            // grid and brings the grid to the front.
            OpenMenu(trigger).Click(Resources.stringProperties);
            Assert.Same(((IPropertyProvider)trigger).PropertyObject, started.Host.PropertyGrid.SelectedObject);
            Assert.True(started.Host.PropertyGrid.IsInFront);
            // Removing through the trigger's own menu brings the count back to its starting value.
            OpenMenu(trigger).Click(Resources.stringRemove);
            Assert.Equal(count, hostTriggers.Count());

            var platform = (Platform)MeasurementSignalList.Instance.Acquisition.Platforms.First(item => item.DisplayName == "MicroAutoBox");
            // OfType skips rasters that don't implement IRasterInternal, and First throws if the
            // published platform has no raster with this name.
            var raster = platform.Rasters.OfType<IRasterInternal>().First(item => item.Name == "Periodic 10 ms");
            // The previous default is kept so the shared platform can be put back at the end.
            IRaster previousDefault = platform.DefaultRaster;
            // Single throws unless exactly one button carries the make-default caption, so the
            // command must be present even though it is disabled.
            MenuButton setAsDefault = OpenMenu(raster).Items.AllButtons.Single(button => button.Caption == Resources.stringRasterMakeDefault);
            Assert.False(setAsDefault.IsEnabled);

            // The command is disabled in the runtime edition: do what it does next.
            platform.DefaultRaster = raster;
            Assert.True(raster.IsDefaultRaster);
            // Restores the default raster that other tests expect on the shared platform.
            platform.DefaultRaster = previousDefault;
        }

        [Fact]
        public void DefineMenuOfTheTriggerPaneSelectsInTheBrowserOnlyForOneSelectedDefineAndRemovesTheDefine()
        {
            started.Host.FeatureFlags.Enable<PlatformTriggerFeatureFlag>();
            try
            {
                // The trigger is created through automation, and its domain counterpart is then
                // looked up by name to reach the define objects that the trigger pane works with.
                IXaMeasurementPlatformTrigger automationTrigger = started.Host.Component.PlatformTriggers.Add("Domain trigger B");
                var automationDefines = (IXaMeasurementPlatformTriggerDefines)automationTrigger.Defines;
                automationDefines.Add("X1", "Engine/Speed");
                automationDefines.Add("X2", "Engine/Torque");
                IDomainPlatformTrigger trigger = MeasurementSignalList.Instance.DomainAdapter.DomainPlatformTriggers.First(item => item.Name == "Domain trigger B");
                var define = (DomainPlatformTriggerDefine)trigger.Defines.FindBySymbol("X1");

                // The select-in-browser command is enabled only when exactly one define is
                // selected. It is disabled with none selected, enabled with X1 alone, and disabled
                // again once X2 is selected as well.
                Assert.False(SelectInBrowser(OpenMenu(define)).IsEnabled);
                define.IsSelected = true; // as the trigger pane's define list selects it
                Assert.True(SelectInBrowser(OpenMenu(define)).IsEnabled);
                ((DomainPlatformTriggerDefine)trigger.Defines.FindBySymbol("X2")).IsSelected = true;
                Assert.False(SelectInBrowser(OpenMenu(define)).IsEnabled);

                // Remove on the define's menu deletes only X1, leaving X2 as the single define.
                OpenMenu(define).Click(Resources.stringRemove);
                Assert.Equal(new[] { "X2" }, trigger.Defines.Select(item => item.SymbolName));
                // Removing the automation trigger deletes the domain trigger from the shared host.
                automationTrigger.Remove();
            }
            finally
            {
                started.Host.FeatureFlags.Disable<PlatformTriggerFeatureFlag>();
            }
        }

        /// <summary>
        /// Single throws unless the menu has exactly one select-in-browser button.
        /// </summary>
        private static MenuButton SelectInBrowser(Menu menu) => menu.Items.AllButtons.Single(button => button.Caption == Resources.stringSelectInBrowser);
    }
}
