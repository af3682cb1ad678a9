// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.OptionsPages.
// The options dialog is the host's; here the interfaces and event data the files use.
using System;

namespace torneTec.Common.OptionsPages
{
    public interface IOptionsPage
    {
        event EventHandler ModifiedChanged;

        bool IsModified { get; }

        string Title { get; }

        void OnClosing();

        void SaveChanges();

        void ShowHelp();

        bool Validate();
    }

    public interface IOptionsPageRequest
    {
        event EventHandler<PageRequestedEventArgs> PageRequested;
    }

    /// <summary>Raised by the options dialog, which implements it.</summary>
    public abstract class PageRequestedEventArgs : EventArgs
    {
        /// <summary>Adds the page with the control that shows it to the options dialog.</summary>
        public abstract void AddPage(IOptionsPage page, object control);
    }
}
