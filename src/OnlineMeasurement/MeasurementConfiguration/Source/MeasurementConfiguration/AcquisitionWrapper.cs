/*
 * Presents the acquisition node of the configuration tree, with a fixed localized label and image,
 * and is expanded from construction. Its children are the platforms of the wrapped interface, and
 * that child collection is built lazily on first access.
 */
using System.Collections;
using System.Windows.Media.Imaging;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Tree wrapper for MeasurementConfigurationModel.Acquisition. 
    /// </summary>
    internal class AcquisitionWrapper : TreeItemWrapperBase<IAcquisition>
    {
        private InterfaceCollectionWrapper<PlatformWrapper, IPlatform, IPlatforms> children;

        public AcquisitionWrapper()
        {
            this.IsExpanded = true;
        }

        public override string DisplayName
        {
            get { return Properties.Resources.stringAcquisition; }
        }

        public override BitmapSource Image
        {
            get { return GetBitmapSourceFromString("PNGAcquisition"); }
        }

        public override IEnumerable Children
        {
            get
            {
                // The wrapper is created on the first read and cached, so every later binding gets
                // the same collection instance.
                return this.children ?? (this.children = new InterfaceCollectionWrapper<PlatformWrapper, IPlatform, IPlatforms>(this.InternalInterface.Platforms));
            }
        }
    }
}
