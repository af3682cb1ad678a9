// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Serialization.

namespace torneTec.Common.Serialization
{
    public interface IDSSerialize { }
    public enum SerializationTreeSection { }
}
