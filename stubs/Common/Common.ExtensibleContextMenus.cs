// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.ExtensibleContextMenus.
// The context-menu service is the host's (stand-in: ContextMenuService); here the interfaces the files use.
using System;
using System.Drawing;

namespace torneTec.Common.ExtensibleContextMenus
{
    public delegate void MenuInitializedEventHandler(IExtensibleMenu menu);

    public delegate void MenuOpeningEventHandler(IExtensibleMenu menu, ref bool cancelOpen);

    public delegate void MenuClosedEventHandler(IExtensibleMenu menu);

    public interface IExtensibleMenuItems
    {
        int Count { get; }

        IExtensibleMenuButton AddButton();

        IExtensibleMenuButton AddButtonToGroup(string key, string groupName);

        /// <summary>Adds a sub-menu with the caption and returns its items.</summary>
        IExtensibleMenuItems AddSubmenu(string caption);

        /// <summary>Shows or hides a separator before the item at the index.</summary>
        void SetSeparator(int index, bool visible);

        void SetGroupSeparator(string groupName, bool visible);
    }

    public interface IExtensibleMenuButton
    {
        string Key { get; set; }

        string Caption { get; set; }

        string Description { get; set; }

        string HelpId { get; set; }

        string IconId { get; set; }

        bool IsEnabled { get; set; }

        bool IsCheckable { get; set; }

        bool IsChecked { get; set; }

        /// <summary>Any object the caller attaches to the button.</summary>
        object UserData { get; set; }

        /// <summary>Called when the button is clicked.</summary>
        Action<IExtensibleMenuButton, IExtensibleMenuContext> Execute { get; set; }

        /// <summary>Called before the button is shown, to update its state.</summary>
        Action<IExtensibleMenuButton, IExtensibleMenuContext> UpdateState { get; set; }
    }

    public interface IExtensibleContextMenuService
    {
        event MenuInitializedEventHandler MenuInitialized;

        IExtensibleMenu CreateMenu();

        /// <summary>Registers the image for menu buttons and returns its icon id.</summary>
        string AddBitmap(Bitmap bitmap);
    }

    public interface IExtensibleMenu
    {
        event MenuOpeningEventHandler MenuOpening;

        event MenuClosedEventHandler MenuClosed;

        IExtensibleMenuItems Items { get; }

        IExtensibleMenuContext Context { get; }

        /// <summary>Shows the menu at the position; the owner is the window it belongs to (typed object: Mono, which runs the host example, has no WPF).</summary>
        void Show(object owner, int x, int y);
    }

    public interface IExtensibleMenuContext
    {
        string MenuKey { get; }
    }
}
