// Stand-in for the host's ribbon (IRibbonState): the tool's main window is not rebuilt; the ribbon counts the
// updates the components ask for, after which the real one re-reads its commands' states.
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.Host
{
    public class RibbonState : IRibbonState
    {
        public int Updates { get; private set; }

        public void Update() => Updates++;
    }
}
