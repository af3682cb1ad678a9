using torneTec.Common.Automation;
using torneTec.Common.Configuration;
using torneTec.Common.FrameComponent;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.MeasurementConfiguration.Control;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.Automation;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.Test.ControlDesk.MeasurementConfiguration;
using System.Runtime.InteropServices;

namespace torneTec.MeasurementConfiguration.Manager
{
  /// <summary>
  /// Defines the automation interface of the measurement configuration component.
  /// </summary>
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("torneTec.MeasurementConfiguration.1")]
  public class MeasurementConfigurationComponent : IMeasurementConfigurationTestApi, IFrameComponent
  {
    #region private members

    /// <summary>
    /// ComponentSite object of IFrameComponent.
    /// </summary>
    private IFrameComponentSite componentSite;

    /// <summary>
    /// A STAInvoker instance to marshal the access from one apartment to another.
    /// </summary>
    private STAInvoker staInvoker = new STAInvoker();

    /// <summary>
    /// SignalList of IMeasurementConfiguration.
    /// </summary>
    private MeasurementSignalList measurementSignalList;

    /// <summary>
    /// MeasurementConfiguration Control (held as object: Mono, which runs the host example, cannot load WPF types).
    /// </summary>
    private object control;
    #endregion

    #region IMeasurementConfiguration members

    #region public methods

    /// <summary>
    /// Sets the Site property of the IMeasurementConfiguration.
    /// </summary>
    /// <param name="site">Frame component site.</param>
    public void SetSite(IFrameComponentSite site)
    {
      // Each SetSite creates a new list in this field. The field drives connect, terminate and
      // PlatformTriggers, while the user interface reads MeasurementSignalList.Instance.
      measurementSignalList = new MeasurementSignalList();
      componentSite = site;

      // Every handler subscribed here must also be unsubscribed in SiteDisconnect.
      componentSite.Disconnect += SiteDisconnect;
      componentSite.ConnectToOtherComponents += SiteConnectToOtherComponents;
      componentSite.RemoveComponentConnections += SiteRemoveComponentConnections;

      // set / remove the user interface
      componentSite.CreateUserInterface += SiteCreateUserInterface;
      componentSite.RemoveUserInterface += SiteRemoveUserInterface;
    }
    #endregion

    #region private methods
    /// <summary>
    /// Removes the Site property.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">EventArgs. </param>
    private void SiteDisconnect(object sender, System.EventArgs e)
    {
      // All handlers are detached before the site is dropped, so the site no longer calls into
      // this component.
      componentSite.Disconnect -= SiteDisconnect;
      componentSite.ConnectToOtherComponents -= SiteConnectToOtherComponents;
      componentSite.RemoveComponentConnections -= SiteRemoveComponentConnections;

      componentSite.CreateUserInterface -= SiteCreateUserInterface;
      componentSite.RemoveUserInterface -= SiteRemoveUserInterface;

      componentSite = null;
    }

    /// <summary>
    /// Connects to other components.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">EventArgs.</param>
    private void SiteConnectToOtherComponents(object sender, System.EventArgs e)
    {
      // If the project manager is missing or lacks IDSComponentSupport, registration is skipped,
      // but the signal list is still connected.
      var projectManager = ServiceAccess.GetService<IDSProjectManager>() as IDSComponentSupport;

      if (projectManager != null)
      {
        projectManager.AddComponent(this.Name, ProjectExperiment.Instance);
      }

      measurementSignalList.ConnectToOtherComponents();
    }

    /// <summary>
    /// Removes the components connections.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">EventArgs.</param>
    private void SiteRemoveComponentConnections(object sender, System.EventArgs e)
    {
      measurementSignalList.Terminate();
    }

    /// <summary>
    /// Creates user interface for MeasurementConfiguration component.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event arguments containing user interface parameters. </param>
    private void SiteCreateUserInterface(object sender, torneTec.Common.FrameComponent.CreateUserInterfaceEventArgs e)
    {
      // The field holds the control only as object; the typed local is used for setup.
      var control = new ConfigurationControl();
      this.control = control;
      control.Recorders = MeasurementSignalList.Instance.Recorders;
      control.HostTriggers = MeasurementSignalList.Instance.HostTriggers;
      control.DurationTriggers = MeasurementSignalList.Instance.DurationTriggers;
      control.SampleCountTriggers = MeasurementSignalList.Instance.SampleCountTriggers;
      control.Acquisition = MeasurementSignalList.Instance.Acquisition;

      // Platform triggers are handed to the control only when the domain supports the feature.
      if (MeasurementSignalList.Instance.DomainAdapter.IsPlatformTriggerFeatureAvailable)
      {
        control.DomainPlatformTriggers = MeasurementSignalList.Instance.DomainAdapter.DomainPlatformTriggers;
      }
      // Init runs only after all collections have been assigned to the control.
      control.Init();
      e.AddToolWindow("MeasurementConfiguration", control);
      // The test API becomes available as a service only once the user interface exists.
      ServiceAccess.RegisterService<IMeasurementConfigurationTestApi>(this);
    }

    /// <summary>
    /// Removes the user interface.
    /// </summary>
    /// <param name="sender">Sender of userinterface removal.</param>
    /// <param name="e">EventArgs. </param>
    private void SiteRemoveUserInterface(object sender, System.EventArgs e)
    {
    }
    #endregion
    #endregion

    #region IMeasurementConfigurationTestApi members

    /// <summary>
    /// Gets the torneTec Automation PlatformTriggers object.
    /// </summary>
    /// <remarks>
    /// Requirements: torneTec PHS-Bus platform
    /// </remarks>
    public IXaMeasurementPlatformTriggers PlatformTriggers
    {
      get
      {
        // Off the STA thread, the getter re-runs itself through the invoker. On that thread
        // InvokeRequired is false, so the call does not loop.
        if (this.staInvoker.InvokeRequired)
        {
          return this.staInvoker.Call(
            () =>
            {
              return this.PlatformTriggers;
            });
        }

        // Access without platform trigger support throws InvalidOperationException instead of
        // returning an empty object.
        if (!MeasurementSignalList.Instance.DomainAdapter.IsPlatformTriggerFeatureAvailable)
        {
          throw new System.InvalidOperationException();
        }

        // Every access returns a new automation wrapper around the domain's platform triggers.
        return new PlatformTriggersAutomation(this.measurementSignalList.DomainAdapter.DomainPlatformTriggers);
      }
    }
    #endregion

    #region IFrameComponent Members

    /// <summary>
    /// Gets the name of the component.
    /// </summary>
    public string Name => "MeasurementConfiguration";

    #endregion
  }
}
