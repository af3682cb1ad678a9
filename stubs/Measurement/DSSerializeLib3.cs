// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.DSSerializeLib3.

namespace torneTec.DSSerializeLib3
{
    public class XMLSerializeClass { }
    public class XMLSerialize { }
}
