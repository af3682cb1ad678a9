// Stand-in for the maker's legacy COM message module (MessageModuleImplClass, namespace torneTec.Common.MessageHandler):
// the message stacks through which the legacy servers report. A server puts its messages on a new stack and hands on
// the stack's handle (negative when the stack holds an error); a module reads the stack's first message, displays the
// stack's messages as the message handler does, and frees the stack.
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.DSERRORMODULEWRAPPERLib3;
using torneTec.Common.MessageHandler.ComAdapter;

namespace torneTec.Common.MessageHandler
{
    public class MessageModuleImplClass : _IDSMessageModule2
    {
        private static readonly Dictionary<int, List<StackMessage>> stacks = new Dictionary<int, List<StackMessage>>();
        private static int lastHandle;
        private IMessageHandler messageHandler;

        /// <summary>Puts the server's messages on a new stack; returns its handle, negative when a message is an error.</summary>
        public static int CreateStack(string moduleName, Severity severity, params string[] texts)
        {
            lock (stacks)
            {
                int handle = ++lastHandle;
                if (severity == Severity.SeverityError || severity == Severity.SeverityFatal)
                {
                    handle = -handle;
                }

                stacks[handle] = texts.Select(text => new StackMessage(moduleName, severity, text)).ToList();
                return handle;
            }
        }

        public void Initialize(object parent, string moduleName, int moduleId, int subModuleId)
        {
            messageHandler = MessageHandlerFactory.CreateMessageHandler(moduleId, subModuleId, moduleName);
        }

        /// <summary>The stack's first message, or null when there is no such stack.</summary>
        public object GetMessageObject(int messageStack) => Messages(messageStack).FirstOrDefault();

        public void FreeStack(int messageStack)
        {
            lock (stacks)
            {
                stacks.Remove(messageStack);
            }
        }

        /// <summary>Displays the stack's messages through the message handler and frees the stack.</summary>
        public void Display(int messageStack, int mode)
        {
            foreach (StackMessage message in Messages(messageStack))
            {
                messageHandler.DisplayMessages(messageHandler.SubmitMessage(message));
            }

            FreeStack(messageStack);
        }

        public void Destroy()
        {
            messageHandler = null;
        }

        private static List<StackMessage> Messages(int messageStack)
        {
            lock (stacks)
            {
                return stacks.TryGetValue(messageStack, out List<StackMessage> messages) ? messages : new List<StackMessage>();
            }
        }

        /// <summary>A message on a stack: the server's text.</summary>
        private class StackMessage : BaseMessage, IComMessage
        {
            private readonly string text;

            public StackMessage(string moduleName, Severity severity, string text)
                : base(severity)
            {
                ModuleName = moduleName;
                this.text = text;
            }

            public override string GetMessageText() => $"{ModuleName}: {text}";
        }
    }
}
