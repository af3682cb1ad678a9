/*
 * Gives the module one shared message handler, created once by the static constructor with the
 * same 41 and 10 numbers the message classes carry. HandleStack processes message stacks returned
 * by other calls. When automation is active it turns an error stack into a thrown COMException;
 * otherwise it passes the stack to Display.
 */
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.DSERRORMODULEWRAPPERLib3;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.ComAdapter;
using torneTec.Common.MessageHandler.MessageWrapper;

namespace torneTec.MeasurementConfiguration.Helpers
{
    internal static class MessageHandlerAccess
    {
        #region Message handler fields
        private static IMessageHandler messageHandler;
        #endregion

        static MessageHandlerAccess()
        {
            messageHandler = MessageHandlerFactory.CreateMessageHandler(41, 10, "Measurement Configuration");
        }

        /// <summary>
        /// Defines the message handler used for error and message handling
        /// </summary>
        public static IMessageHandler MessageHandler
        {
            get { return messageHandler; }
        }

        /// <summary>
        /// After Destroy, MessageHandler returns null for the rest of the process, because the
        /// static constructor runs only once.
        /// </summary>
        public static void Destroy()
        {
            if (messageHandler != null) messageHandler = null;
        }

        /// <summary>
        /// A messageStack of zero means there is nothing to handle, so the call only initializes
        /// and destroys the module object. Negative values are errors, and the remaining nonzero
        /// stacks are freed as info or warning stacks in the automated path.
        /// </summary>
        public static void HandleStack(int messageStack)
        {
            _IDSMessageModule2 messageModuleObject = new MessageModuleImplClass();
            if (messageModuleObject != null)
            {
                messageModuleObject.Initialize(null, "Measurement Configuration", 41, 10);
                new MessageWrapper(41, 10, "Measurement Configuration");

                if (messageStack != 0)
                {
                    // If tools are automated
                    if (AutomationFlag.IsAutomated)
                    {
                        // if error occurred
                        if (messageStack < 0) // < 0 == error
                        {
                            // The exception carries the stack's message text when the message
                            // object implements IComMessage; otherwise it is a COMException with
                            // no text. The stack is freed before throwing because control leaves
                            // the method at the throw.
                            COMException specifiedException = null;

                            object ErrorObj = messageModuleObject.GetMessageObject(messageStack);
                            if (ErrorObj != null)
                            {
                                IComMessage comMessage = ErrorObj as IComMessage;
                                if (comMessage != null)
                                {
                                    specifiedException = new COMException(comMessage.GetMessageText());
                                }
                            }

                            if (specifiedException == null)
                            {
                                specifiedException = new COMException();
                            }

                            // free exception stack
                            messageModuleObject.FreeStack(messageStack);

                            throw specifiedException;
                        }

                        // free info and warning stacks
                        messageModuleObject.FreeStack(messageStack);
                    }
                    // if not automated, display messages
                    else
                    {
                        // In interactive sessions every nonzero stack is displayed, errors
                        // included, instead of throwing.
                        messageModuleObject.Display(messageStack, 1);
                    }
                }

                messageModuleObject.Destroy();
            }
        }
    }
}
