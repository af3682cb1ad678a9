// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.MessageHandler.MessageWrapper.

namespace torneTec.Common.MessageHandler.MessageWrapper
{
    public class MessageWrapper
    {
        public MessageWrapper(int mainModuleNumber, int subModuleNumber, string moduleName)
        {
        }
    }
}
