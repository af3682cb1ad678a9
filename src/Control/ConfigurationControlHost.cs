using torneTec.MeasurementConfiguration.Helpers;
using System.Runtime.InteropServices;
using torneTec.Common.MeasurementConfiguration;
using System.Windows;
using torneTec.Common.ServiceProvider;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.Visualization.PropertyGrid;
using System.Windows.Forms.Integration;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Enables the instantiation of the configuration control from COM-STA-applications 
    /// and adapts it to the needs of e.g. LabVIEW applications where the control host 
    /// itself would be just a basic ActiveX control without the necessary interface 
    /// implementations for placement switching etc.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ConfigurationControlHost : ElementHost, IMeasurementConfigurationInit
    {        
        /// <summary>
        /// Creates the host and hosts the configuration view control. There's no initial setup
        /// with default values. This and any further setup has to be taken care of after instance
        /// creation. Only then one can use the <see cref="Locate(object,bool)">Locate</see> 
        /// method for displaying a signal's, trigger's or recorder's settings in the 
        /// hosted configuration view control.
        /// </summary>
        public ConfigurationControlHost()
		{
            // Field initializers run before the constructor body, so the control already exists at
            // this point.
            this.Child = configurationControl;
		}

        ConfigurationControl configurationControl = new ConfigurationControl();

        #region IMeasurementConfigurationInit Members
    
        /// <summary>
        /// Null values are ignored and the previous value is kept. Only this setter calls Init, and
        /// it does so on every non-null assignment.
        /// </summary>
        IAcquisition IMeasurementConfigurationInit.Acquisition    
        {
	        set 
	        {
		        if (null != value)
		        {
			        configurationControl.Acquisition = value;
                    configurationControl.Init();
		        }
	        }
        }

        IDurationTriggers IMeasurementConfigurationInit.DurationTriggers
        {
            set
            {
                if (null != value)
                {
                    configurationControl.DurationTriggers = value;
                }
            }
        }

        ISampleCountTriggers IMeasurementConfigurationInit.SampleCountTriggers
        {
            set
            {
                if (null != value)
                {
                    configurationControl.SampleCountTriggers = value;
                }
            }
        }

        IHostTriggers IMeasurementConfigurationInit.HostTriggers
        {
            set
            {
                if (null != value)
                {
                    configurationControl.HostTriggers = value;
                }
            }
        }

        IRecorders IMeasurementConfigurationInit.Recorders
        {
            set
            {
                if (null != value)
                {
                    configurationControl.Recorders = value;
                }
            }
        }

		/// <summary>
		/// The control is always located without its own property display. When requested, the
		/// property grid is brought to front through the service provider instead.
		/// </summary>
		void IMeasurementConfigurationInit.Locate(object item, bool showProperties)
		{
			configurationControl.Locate(item, false);

			if (showProperties)
			{
				ServiceProvider serviceProvider   = new ServiceProviderClass();
				IXGrid xGrid = ((ISpServiceProvider)serviceProvider).GetService(typeof(IXGrid).GUID) as IXGrid;
				xGrid.BringToFront();
			}
		}
        #endregion
    }


}
