// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.ExtensibleContextMenus.

namespace torneTec.Common.ExtensibleContextMenus
{
    public interface IExtensibleMenuItems { }
    public interface IExtensibleMenuButton { }
    public interface IExtensibleContextMenuService { }
    public interface IExtensibleMenu { }
    public interface IExtensibleMenuContext { }
}
