// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.MessageHandler.
// The message handler itself is the host's (it comes with the start issue); here its interface,
// the factory the files call and the types they name.
using System;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.Common.MessageHandler
{
    public interface IMessageHandler
    {
        /// <summary>Records the message (under the parent message, if any) and returns it.</summary>
        IMessage SubmitMessage(BaseMessage message, IMessage parentMessage = null, IMessageDataTag dataTag = null);

        /// <summary>Shows the message (with its sub-messages) and returns the user's answer.</summary>
        DialogResultCode DisplayMessages(IMessage message, IMessage parentMessage = null, string caption = null);
    }

    public delegate void ConfigurationFinishedHandler(string platformId);

    public static class MessageHandlerFactory
    {
        public static IMessageHandler CreateMessageHandler(int mainModuleNumber, int subModuleNumber, string moduleName)
        {
            throw new NotImplementedException("The message handler is provided by the host.");
        }
    }

    /// <summary>The COM message module of the host.</summary>
    public class MessageModuleImplClass
    {
    }

    /// <summary>Only named in an alias by the files.</summary>
    public enum MessageType
    {
    }
}
