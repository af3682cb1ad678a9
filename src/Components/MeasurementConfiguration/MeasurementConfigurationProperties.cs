using System;
using System.Runtime.InteropServices;
using System.Windows;
using torneTec.Common.Configuration;
using torneTec.Common.HelpAccess;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.OptionsPages;
using torneTec.Common.Types.Utilities;

namespace torneTec.MeasurementConfiguration.Manager
{
  /// <summary>
  /// Defines the automation interface of the global options.
  /// </summary>
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.None)]
  public class MeasurementConfigurationProperties : PropertyChangedBase, IMeasurementConfigurationProperties,
    IOptionsPage
  {
    #region private members

    #region data - related

    /// <summary>
    /// Backing field for the MeasureContinously property.
    /// </summary>
    private bool measureContinuously;

    /// <summary>
    /// Backing field for the AddAllSignals property.
    /// </summary>
    private bool addAllVisualizedMeasurements = false;

    /// <summary>
    /// Backing field for the AutoRestartMeasuring property.
    /// </summary>
    private bool autoRestartMeasuring = false;

    /// <summary>
    /// Backing field for the AskAutoRestartMeasuring property.
    /// </summary>
    private bool askBeforeRestartMeasuring;

    /// <summary>
    /// Property to set AutoRepeatBehaviorType for all new hosttriggers.
    /// </summary>
    private AutoRepeatBehaviorType defaultAutoRepeatBehavior;

    /// <summary>
    /// Property for saving the maximum number of signals of type raster allowed to display in ControlDesk.
    /// </summary>
    private int maximumNumberOfDisplayedRasters;

    #endregion

    #endregion

    #region public properties

    #region IMeasurementConfigurationProperties members

    #region data - related

    /// <summary>
    /// Gets or sets the flag of the global options which decides that all signal
    /// acquisitions are performed once or continuously.
    /// </summary>
    public bool MeasureContinuously
    {
      get
      {
        return this.measureContinuously;
      }

      set
      {
        // All option setters follow one pattern. Only a real change updates the field, mirrors it
        // into the Binding property and raises the change notification.
        if (this.measureContinuously != value)
        {
          this.measureContinuously = value;
          // The Binding copy is what the options dialog edits. It is kept in step here so the
          // dialog opens with the current value.
          this.MeasureContinuouslyBinding = value;
          RaisePropertyChangedCaller();
        }
      }
    }

    /// <summary>
    /// Gets or sets the flag that decides if all variables visualized with ControlDesk are to be added in MeasurementConfiguration;
    /// .
    /// </summary>
    public bool AddAllVisualizedMeasurements
    {
      get
      {
        return this.addAllVisualizedMeasurements;
      }

      set
      {
        if (this.addAllVisualizedMeasurements != value)
        {
          this.addAllVisualizedMeasurements = value;
          this.AddAllVisualizedMeasurementsBinding = value;
          RaisePropertyChangedCaller();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether MeasurementConfiguration object should be automatically refreshed
    /// when current configuration differs from last given configuration.
    /// recording and measuring.
    /// </summary>
    public bool AutoRestartMeasuring
    {
      get
      {
        return this.autoRestartMeasuring;
      }

      set
      {
        if (this.autoRestartMeasuring != value)
        {
          this.autoRestartMeasuring = value;
          this.AutoRestartMeasuringBinding = value;
          RaisePropertyChangedCaller();
        }
      }
    }

    /// <summary>
    /// Gets or sets the flag of the global options which decides that before automatic recording and restarting Measurement should 
    /// sould asks for confirmation.
    /// </summary>
    public bool AskBeforeRestartMeasuring
    {
      get
      {
        return this.askBeforeRestartMeasuring;
      }

      set
      {
        if (this.askBeforeRestartMeasuring != value)
        {
          this.askBeforeRestartMeasuring = value;
          this.AskBeforeRestartMeasuringBinding = value;
          RaisePropertyChangedCaller();
        }
      }
    }

    /// <summary>
    /// Gets or sets DefaultAutoRepeatBehavior.
    /// </summary>
    public AutoRepeatBehaviorType DefaultAutoRepeatBehavior
    {
      get
      {
        return this.defaultAutoRepeatBehavior;
      }

      set
      {
        if (this.defaultAutoRepeatBehavior != value)
        {
          this.defaultAutoRepeatBehavior = value;
          this.DefaultAutoRepeatBehaviorBinding = value;
          RaisePropertyChangedCaller();
        }
      }
    }

    /// <summary>
    /// Gets or sets Maximum Number of Rasters, trigged every Nth tick of the period time
    /// which will be displayed by Measurement.
    /// </summary>
    public int MaximumNumberOfDisplayedRasters
    {
      get
      {
        return this.maximumNumberOfDisplayedRasters;
      }

      set
      {
        if (this.maximumNumberOfDisplayedRasters != value)
        {
          this.maximumNumberOfDisplayedRasters = value;
          this.MaximumNumberOfDisplayedRastersBinding = value;
          RaisePropertyChangedCaller();
        }
      }
    }

    #region options properties for saving state of widgets

    /// <summary>
    /// Gets or sets binding property for saving state of the State menu item.
    /// </summary>
    public bool MeasureContinuouslyBinding { get; set; }

    /// <summary>
    /// Gets or sets binding property for saving state of the the ADD All Visualized Measurements menu item.
    /// </summary>
    public bool AddAllVisualizedMeasurementsBinding { get; set; }

    /// <summary>
    /// Gets or sets binding property for saving state of the the Automatically Restart Measurement menu item.
    /// </summary>
    public bool AutoRestartMeasuringBinding { get; set; }

    /// <summary>
    /// Gets or sets binding property for saving state of the the Ask Before Automatically Restarting Measurement menu item.
    /// </summary>
    public bool AskBeforeRestartMeasuringBinding { get; set; }

    /// <summary>
    /// Gets or sets binding property for setting Default AutoRepeatBehavior in combobox of parameters of the all new hosttriggers.
    /// </summary>
    public AutoRepeatBehaviorType DefaultAutoRepeatBehaviorBinding { get; set; }

    /// <summary>
    /// Gets or sets binding property for saving Maximum Number of Rasters, trigged every Nth tick of the period time
    /// which will be displayed by Measurement.
    /// </summary>
    public int MaximumNumberOfDisplayedRastersBinding { get; set; }
    #endregion
    #endregion

    #endregion

    #endregion

    #region constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="MeasurementConfigurationProperties"/> class.
    /// </summary>
    public MeasurementConfigurationProperties()
    {
    }
    #endregion

    #region Events

    /// <summary>
    /// Raises the modified state for the global options dialog.
    /// </summary>
    /// 
    /// <param name="sender">Object raising the modify state.</param>
    /// <param name="e">Event arguments.</param>
    public void RaiseModifiedChanged(object sender, RoutedEventArgs e)
    {
      // IsModified is set before the handlers run, so they already see the page as modified.
      this.IsModified = true;
      if (this.ModifiedChanged != null)
      {
        this.ModifiedChanged(sender, e);
      }
    }
    #endregion

    /// <summary>
    /// Private structure containing all constants.
    /// </summary>
    private struct Constants
    {
      #region public fields

      /// <summary>
      /// The helpid for the property page.
      /// </summary>
      public const int HelpId = 25043;

      /// <summary>
      /// The section for property storage.
      /// </summary>
      public const string Section = "MeasurementConfiguration\\Options";

      /// <summary>
      /// Property page title.
      /// </summary>
      public const string PropertyPageTitle = "Measurement Configuration";

      /// <summary>
      /// Name of the property.
      /// </summary>
      public const string MeasureContinuously = "MeasureContinuously";

      /// <summary>
      /// Name of the property.
      /// </summary>
      public const string AddAllSignals = "AddAllSignals";

      /// <summary>
      /// Name of the property.
      /// </summary>
      public const string AutoRestartMeasuring = "AutoRestartMeasuring";

      /// <summary>
      /// Name of the property.
      /// </summary>
      public const string AskAutoRestartMeasuring = "AskAutoRestartMeasuring";

      /// <summary>
      /// Name of the property.
      /// </summary>
      public const string DefaultAutoRepeatBehavior = "DefaultAutoRepeatBehavior";

      /// <summary>
      /// Name of the property.
      /// </summary>
      public const string MaximumNumberOfDisplayedRasters = "MaximumNumberOfDisplayedRasters";

      #endregion
    }

    #region private methods

    /// <summary>
    /// Deserializes the options page.
    /// </summary>
    public void Deserialize()
    {
      // The service is used without a null check, so this fails if no IReadSettings is registered.
      IReadSettings readSettings = ServiceAccess.GetService<IReadSettings>();

      // Settings are stored as integers, and any non-zero value reads as true. Continuous
      // measuring defaults to on.
      this.MeasureContinuously = System.Convert.ToBoolean(readSettings.ReadInt32(
        Constants.Section, Constants.MeasureContinuously, 1));
      // Adding all visualized measurements defaults to off.
      this.AddAllVisualizedMeasurements = System.Convert.ToBoolean(readSettings.ReadInt32(
        Constants.Section, Constants.AddAllSignals, 0));
      // Automatic restart defaults to off.
      this.AutoRestartMeasuring = System.Convert.ToBoolean(readSettings.ReadInt32(
        Constants.Section, Constants.AutoRestartMeasuring, 0));
      // Asking before a restart defaults to on.
      this.AskBeforeRestartMeasuring = System.Convert.ToBoolean(readSettings.ReadInt32(
        Constants.Section, Constants.AskAutoRestartMeasuring, 1));
      // Stored as the enum's integer value, with default 1.
      this.DefaultAutoRepeatBehavior =
        (AutoRepeatBehaviorType)readSettings.ReadInt32(Constants.Section, Constants.DefaultAutoRepeatBehavior, 1);
      // Defaults to 20 rasters when nothing is stored.
      this.MaximumNumberOfDisplayedRasters =
        readSettings.ReadInt32(Constants.Section, Constants.MaximumNumberOfDisplayedRasters, 20);
    }
    
    /// <summary>
    /// Serializes the options page.
    /// </summary>
    public void Serialize()
    {
      // Must use the same section and key names as Deserialize. Changing a Constants string
      // orphans the values already stored.
      IWriteSettings writeSettings = ServiceAccess.GetService<IWriteSettings>();

      // Booleans are written as 1 or 0, matching how Deserialize reads them.
      writeSettings.WriteInt32(
        Constants.Section, Constants.MeasureContinuously, System.Convert.ToInt32(this.MeasureContinuously));
      writeSettings.WriteInt32(
         Constants.Section, Constants.AddAllSignals, System.Convert.ToInt32(this.AddAllVisualizedMeasurements));
      writeSettings.WriteInt32(
         Constants.Section, Constants.AutoRestartMeasuring, System.Convert.ToInt32(this.AutoRestartMeasuring));
      writeSettings.WriteInt32(
        Constants.Section, Constants.AskAutoRestartMeasuring, System.Convert.ToInt32(this.AskBeforeRestartMeasuring));
      writeSettings.WriteInt32(
            Constants.Section,
            Constants.DefaultAutoRepeatBehavior,
            System.Convert.ToInt32(this.DefaultAutoRepeatBehavior));
      writeSettings.WriteInt32(
       Constants.Section,
       Constants.MaximumNumberOfDisplayedRasters,
       this.MaximumNumberOfDisplayedRasters);
    }

    #endregion

    #region IOptionsPage members

    /// <summary>
    /// Gets a value indicating whether this page is modified.
    /// <value>
    /// Value which is True if the page is modified, else False.
    /// </value>
    /// </summary>
    public bool IsModified { get; private set; }

    /// <summary>
    /// Event which is raised when the modified state of the page changes.
    /// </summary>
    public event EventHandler ModifiedChanged;

    /// <summary>
    /// Called when the properties dialog is closing.
    /// </summary>
    public void OnClosing()
    {
      // Closing only clears the flag. After this, SaveChanges applies nothing until the page is
      // marked modified again.
      this.IsModified = false;
    }

    /// <summary>
    /// Saves the changes on the page.
    /// </summary>
    public void SaveChanges()
    {
      // Pending dialog edits are applied only when the page was marked modified. Each setter then
      // raises a notification only for values that actually differ.
      if (this.IsModified)
      {
        this.MeasureContinuously = this.MeasureContinuouslyBinding;
        this.AddAllVisualizedMeasurements = this.AddAllVisualizedMeasurementsBinding;
        this.AutoRestartMeasuring = this.AutoRestartMeasuringBinding;
        this.AskBeforeRestartMeasuring = this.AskBeforeRestartMeasuringBinding;
        this.DefaultAutoRepeatBehavior = this.DefaultAutoRepeatBehaviorBinding;
        this.MaximumNumberOfDisplayedRasters = this.MaximumNumberOfDisplayedRastersBinding;
        // Cleared after applying, so a second SaveChanges does nothing.
        this.IsModified = false;
      }
    }

    /// <summary>
    /// Necessary to show the right help file for the global options of Measurement Configuration.
    /// </summary>
    public void ShowHelp()
    {
      IHelpManager helpManager = ServiceAccess.GetService<IHelpManager>();
      if (helpManager != null)
      {
        // Opens the topic identified by HelpId. Nothing happens if no help manager is registered.
        helpManager.DisplayHelp(string.Empty, Constants.HelpId, HelpCommands.Topic, 0);
      }
    }

    /// <summary>
    /// Gets the title of the global options page.
    /// </summary>
    public string Title
    {
      get { return Constants.PropertyPageTitle; }
    }

    /// <summary>
    /// Validates the data entered by the user when the options dialog is closing.
    /// </summary>
    /// <returns>True if the entered data is valid, False otherwise.</returns>
    public bool Validate()
    {
      // No input is ever rejected.
      return true;
    }

    #endregion
  }
}
