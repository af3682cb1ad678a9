// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.WindowServices.

namespace torneTec.Common.WindowServices
{
    public interface IOwnerWindowProvider
    {
        /// <summary>The handle of the window that owns the dialogs.</summary>
        System.IntPtr GetDefaultOwnerWindowHandle();
    }
}
