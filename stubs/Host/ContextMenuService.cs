// Stand-in for the host's extensible context-menu service (torneTec.Common.ExtensibleContextMenus): the host
// creates a menu for one of its views (its context names the view), the components add their buttons when the
// menu is initialized, and showing it asks the subscribers whether to open and each button for its state.
// There is no window here: the host opens the menu with Open, clicks a button with Click and closes it with Close.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using torneTec.Common.ExtensibleContextMenus;

namespace torneTec.Host
{
    public class ContextMenuService : IExtensibleContextMenuService
    {
        private readonly List<Bitmap> bitmaps = new List<Bitmap>();

        public event MenuInitializedEventHandler MenuInitialized;

        public IExtensibleMenu CreateMenu() => new Menu(null);

        /// <summary>Creates the menu of one of the host's views; the components add their buttons to it.</summary>
        public Menu CreateMenu(string menuKey)
        {
            var menu = new Menu(menuKey);
            MenuInitialized?.Invoke(menu);
            return menu;
        }

        public string AddBitmap(Bitmap bitmap)
        {
            bitmaps.Add(bitmap);
            return "Icon" + bitmaps.Count;
        }
    }

    public class Menu : IExtensibleMenu, IExtensibleMenuContext
    {
        public Menu(string menuKey)
        {
            MenuKey = menuKey;
        }

        public event MenuOpeningEventHandler MenuOpening;

        public event MenuClosedEventHandler MenuClosed;

        public string MenuKey { get; }

        public MenuItems Items { get; } = new MenuItems();

        IExtensibleMenuItems IExtensibleMenu.Items => Items;

        public IExtensibleMenuContext Context => this;

        public bool IsOpen { get; private set; }

        public void Show(object owner, int x, int y) => Open();

        /// <summary>Opens the menu as Show does, without a window (WPF does not run here).</summary>
        public void Open()
        {
            bool cancel = false;
            MenuOpening?.Invoke(this, ref cancel);
            if (!cancel)
            {
                foreach (MenuButton button in Items.AllButtons)
                {
                    button.UpdateState?.Invoke(button, this);
                }

                IsOpen = true;
            }
        }

        public void Click(string caption)
        {
            MenuButton button = Items.AllButtons.First(item => item.Caption == caption);
            if (button.IsEnabled)
            {
                button.Execute?.Invoke(button, this);
            }

            Close();
        }

        public void Close()
        {
            IsOpen = false;
            MenuClosed?.Invoke(this);
        }
    }

    public class MenuItems : IExtensibleMenuItems
    {
        private readonly List<object> items = new List<object>();

        public int Count => items.Count;

        public HashSet<int> Separators { get; } = new HashSet<int>();

        public HashSet<string> GroupSeparators { get; } = new HashSet<string>();

        public IEnumerable<MenuButton> AllButtons =>
            items.SelectMany(item => item is MenuItems submenu ? submenu.AllButtons : new[] { (MenuButton)item });

        public IExtensibleMenuButton AddButton() => Add(new MenuButton());

        public IExtensibleMenuButton AddButtonToGroup(string key, string groupName) => Add(new MenuButton { Key = key, Group = groupName });

        public IExtensibleMenuItems AddSubmenu(string caption)
        {
            var submenu = new MenuItems { Caption = caption };
            items.Add(submenu);
            return submenu;
        }

        public string Caption { get; private set; }

        public void SetSeparator(int index, bool visible) => Toggle(Separators, index, visible);

        public void SetGroupSeparator(string groupName, bool visible) => Toggle(GroupSeparators, groupName, visible);

        private MenuButton Add(MenuButton button)
        {
            items.Add(button);
            return button;
        }

        private static void Toggle<T>(HashSet<T> set, T item, bool visible)
        {
            if (visible)
            {
                set.Add(item);
            }
            else
            {
                set.Remove(item);
            }
        }
    }

    public class MenuButton : IExtensibleMenuButton
    {
        public string Key { get; set; }
        public string Group { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string HelpId { get; set; }
        public string IconId { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsCheckable { get; set; }
        public bool IsChecked { get; set; }
        public object UserData { get; set; }
        public Action<IExtensibleMenuButton, IExtensibleMenuContext> Execute { get; set; }
        public Action<IExtensibleMenuButton, IExtensibleMenuContext> UpdateState { get; set; }
    }
}
