using System.IO;
using System.Linq;
using torneTec.Host;
using torneTec.ToolAutomation.ControlDeskNG;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace torneTec.MeasurementConfiguration.Tests
{
    public class HostStartTests
    {
        [Fact]
        public void StartedComponentShowsThePublishedPlatformWithItsRasters()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Program host = Program.Start(folder);
            try
            {
                host.Publish("platform.xml");

                IXaMeasurementPlatform platform = host.Platforms.Item("MicroAutoBox");
                var rasters = Program.Enumerate(platform.Rasters.GetEnumerator()).Cast<IXaMeasurementRaster>()
                    .Select(raster => $"{raster.Name}:{raster.SamplingPeriod}").ToList();
                Assert.Equal(new[] { "Periodic 10 ms:0.01", "Triggered duration:0.005", "Triggered samples:0.001" }, rasters);
            }
            finally
            {
                Program.Stop(host);
            }
        }
    }
}
