// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.DSERRORMODULEWRAPPERLib3.

namespace torneTec.Common.DSERRORMODULEWRAPPERLib3
{
    public interface _IDSMessageModule2 { }
}
