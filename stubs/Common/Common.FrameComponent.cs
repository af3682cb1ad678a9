// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.FrameComponent.

namespace torneTec.Common.FrameComponent
{
    public class CreateUserInterfaceEventArgs { }
    public class FrameCommandBindings { }
    public interface IFrameComponent { }
    public interface IFrameComponentSite { }
}
