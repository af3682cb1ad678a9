// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Core.

namespace torneTec.Common.Core
{
    public interface IUniqueKey
    {
        ulong Key { get; }
    }

    public interface INotifyPropertyChangedCOMEvents { }
    public interface INotifyPropertyChangedEvents { }
    public delegate void PropertyChangedEventHandlerCOM(object sender, string propertyName);
}
