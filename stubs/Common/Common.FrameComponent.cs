// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.FrameComponent.
// The frame (the host application) sites its components; here the interfaces and event data the files use.
using System;

namespace torneTec.Common.FrameComponent
{
    /// <summary>Raised by the frame, which implements it.</summary>
    public abstract class CreateUserInterfaceEventArgs : EventArgs
    {
        /// <summary>Hands the tool window of the component to the frame.</summary>
        public abstract void AddToolWindow(string name, object toolWindow);
    }

    /// <summary>The command bindings of a tool window (the files return none).</summary>
    public class FrameCommandBindings
    {
    }

    public interface IFrameComponent
    {
        string Name { get; }

        void SetSite(IFrameComponentSite site);
    }

    public interface IFrameComponentSite
    {
        event EventHandler Disconnect;

        event EventHandler ConnectToOtherComponents;

        event EventHandler RemoveComponentConnections;

        event EventHandler<CreateUserInterfaceEventArgs> CreateUserInterface;

        event EventHandler RemoveUserInterface;
    }
}
