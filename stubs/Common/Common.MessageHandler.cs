// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.MessageHandler.
// The factory's message handler writes each submitted message with its severity and text to the console;
// displaying a message answers with the message's default button, as a user who presses Enter.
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
            return new ConsoleMessageHandler(moduleName);
        }
    }

    public class ConsoleMessageHandler : IMessageHandler
    {
        private readonly string moduleName;

        public ConsoleMessageHandler(string moduleName)
        {
            this.moduleName = moduleName;
        }

        public IMessage SubmitMessage(BaseMessage message, IMessage parentMessage = null, IMessageDataTag dataTag = null)
        {
            message.Parent = parentMessage;
            Console.WriteLine($"[{moduleName}] {message.Severity}: {message.GetMessageText()}");
            return message;
        }

        public DialogResultCode DisplayMessages(IMessage message, IMessage parentMessage = null, string caption = null)
        {
            return (message as BaseMessage)?.DialogFormat == DialogFormat.JaNein ? DialogResultCode.Yes : DialogResultCode.OK;
        }
    }

    /// <summary>Only named in an alias by the files.</summary>
    public enum MessageType
    {
    }
}
