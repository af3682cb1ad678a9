// Stand-in for the host (the tool's main program): the frame site it hands to each component, and the
// event data with which it asks a component for its user interface. The host raises the site's events.
using System;
using System.Collections.Generic;
using torneTec.Common.FrameComponent;

namespace torneTec.Host
{
    public class FrameComponentSite : IFrameComponentSite
    {
        public event EventHandler Disconnect;

        public event EventHandler ConnectToOtherComponents;

        public event EventHandler RemoveComponentConnections;

        public event EventHandler<CreateUserInterfaceEventArgs> CreateUserInterface;

        public event EventHandler RemoveUserInterface;

        public void RaiseConnectToOtherComponents() => ConnectToOtherComponents?.Invoke(this, EventArgs.Empty);

        public void RaiseCreateUserInterface(CreateUserInterfaceEventArgs e) => CreateUserInterface?.Invoke(this, e);

        public void RaiseRemoveUserInterface() => RemoveUserInterface?.Invoke(this, EventArgs.Empty);

        public void RaiseRemoveComponentConnections() => RemoveComponentConnections?.Invoke(this, EventArgs.Empty);

        public void RaiseDisconnect() => Disconnect?.Invoke(this, EventArgs.Empty);
    }

    public class UserInterfaceRequest : CreateUserInterfaceEventArgs
    {
        public IDictionary<string, object> ToolWindows { get; } = new Dictionary<string, object>();

        public override void AddToolWindow(string name, object toolWindow)
        {
            ToolWindows[name] = toolWindow;
        }
    }
}
