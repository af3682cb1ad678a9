// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.MessageHandler.ComAdapter.

namespace torneTec.Common.MessageHandler.ComAdapter
{
    public interface IComMessage
    {
        string GetMessageText();
    }
}
