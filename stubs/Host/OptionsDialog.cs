// Stand-in for the host's options dialog (IOptionsPageRequest): not rebuilt. When the host opens its options,
// the dialog asks the components for their pages (PageRequested); closing it with OK saves the pages that are
// valid, and every page learns that the dialog closes.
using System;
using System.Collections.Generic;
using torneTec.Common.OptionsPages;

namespace torneTec.Host
{
    public class OptionsDialog : IOptionsPageRequest
    {
        public event EventHandler<PageRequestedEventArgs> PageRequested;

        /// <summary>The pages of the open dialog with the controls that show them.</summary>
        public Dictionary<IOptionsPage, object> Pages { get; } = new Dictionary<IOptionsPage, object>();

        public void Open()
        {
            Pages.Clear();
            PageRequested?.Invoke(this, new PageRequest(this));
        }

        public void Close(bool accept)
        {
            foreach (IOptionsPage page in Pages.Keys)
            {
                if (accept && page.IsModified && page.Validate())
                {
                    page.SaveChanges();
                }

                page.OnClosing();
            }

            Pages.Clear();
        }

        private sealed class PageRequest : PageRequestedEventArgs
        {
            private readonly OptionsDialog dialog;

            public PageRequest(OptionsDialog dialog)
            {
                this.dialog = dialog;
            }

            public override void AddPage(IOptionsPage page, object control) => dialog.Pages.Add(page, control);
        }
    }
}
