// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.MessageHandler.

namespace torneTec.Common.MessageHandler
{
    public interface IMessageHandler { }
    public delegate void ConfigurationFinishedHandler(object sender, System.EventArgs e);
    public static class MessageHandlerFactory { }
    public class MessageModuleImplClass { }
}
