// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.DSERRORMODULEWRAPPERLib3.
// The message module COM library as a plain C# interface (declaration only).

namespace torneTec.Common.DSERRORMODULEWRAPPERLib3
{
    public interface _IDSMessageModule2
    {
        void Initialize(object parent, string moduleName, int moduleId, int subModuleId);
        object GetMessageObject(int messageStack);
        void FreeStack(int messageStack);
        void Display(int messageStack, int mode);
        void Destroy();
    }
}
