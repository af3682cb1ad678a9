/*
 * A define that pairs a settable symbol name with a settable URI and can remove itself.
 */
namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    public interface IDomainPlatformTriggerDefine
    {
        string SymbolName { get; set; }
        string Uri { get; set; }
        void Remove();
    }
}
