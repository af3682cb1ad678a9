/*
 * Models a trigger that fires on a textual condition evaluated for a platform, with an optional
 * timeout, and exposes these settings as property-grid properties with validation. Setting
 * Condition, Timeout or TimeoutEnabled raises a property change and marks the experiment and the
 * raster container modified; OnTriggerPropertyChanged restarts capture for exactly those three
 * property names. Validation runs through the IDataErrorInfo indexer, which calls CheckCondition,
 * and any non-empty message also disables the trigger. Invoke records a timestamp as an occurrence
 * and then raises the trigger event. Parent links the trigger to its PlatformTriggers collection,
 * whose own parent supplies the Platform and its raster capabilities.
 */
#region Usings
using System;
using torneTec.ControlDesk.CmnExceptionLogger;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.DaqTCC;
using torneTec.Common.Events;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using torneTec.MeasurementConfiguration.Manager.Automation;
using System.ComponentModel;
using System.Text.RegularExpressions;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.Common.VariableFramework.VariableDescriptionModel.Enums;

#endregion

namespace torneTec.MeasurementConfiguration.Manager
{
  internal class PlatformTrigger : Trigger, IPlatformTrigger, ITriggerInvoker, IContextMenuCreator, IDataErrorInfo, IDisposable, IDisposingProvider, torneTec.Common.Automation.Implementation.IAutomationObjectProvider
  {
    #region Private Types

    /// <summary>
    /// Builds the pattern for a simple edge condition: posedge or negedge, then a parenthesized
    /// identifier, a comma and a numeric value. For example "posedge(Sig1, 2.5)" and "negedge( x ,
    /// -1e3 )" match, while "posedge(a,b)" does not, because the second argument must be a number.
    /// </summary>
    private static String CreateSimpleConditionRegEx()
    {
      String p1 = "^((posedge)|(negedge))\\s*[(][ ]*\\w*\\s*[,]\\s*";

      String p21 = @"([+-]?(\d*\.\d+|\d+(\.\d*)?)([eE][+-]?\d+)?)";   // this is for the value (numbers like +1.0E+09, 2.5, etc.)

      // The value group is followed by optional whitespace and the closing parenthesis, and the
      // closing $ makes sure nothing trails the call.
      return p1 + p21 + @"\s*[)]\s*$";
    }
    #endregion
    #region Events

    public event EventHandler Disposing;

    #endregion Events

    #region Private Fields

    /// <summary>
    /// Built once for the type and shared by UsesSimpleCondition and CheckCondition.
    /// </summary>
    private readonly static Regex SimpleConditionRegEx = new Regex(CreateSimpleConditionRegEx());

    private readonly PlatformTriggerVariableMappings variableMappings;

    /// <summary>
    /// Starts empty, so a new trigger has no condition and cannot be enabled until a non-blank
    /// condition is assigned.
    /// </summary>
    private String condition = String.Empty;

    private Double timeout;

    private Boolean timeoutEnabled;

    /// <summary>
    /// Reentrancy guard that is set while the Condition setter raises its notification and updates
    /// the enable state, so a nested assignment to Condition from a handler is ignored.
    /// </summary>
    private Boolean conditionChanging;
    #endregion Private Fields

    #region Constructor

    /// <summary>
    /// Enabling is switched off and disallowed because the condition starts empty; only the
    /// Condition setter later sets CanBeEnabled to true.
    /// </summary>
    public PlatformTrigger(PlatformTriggers parent)
    {
      this.Parent = parent;
      this.variableMappings = new PlatformTriggerVariableMappings(this);
      this.CanBeEnabled = false;
      this.Enabled = false;
    }

    #endregion Constructor

    #region Methods

    /// <summary>
    /// Runs the base handling first, then restarts capture only for the three properties that
    /// change how the trigger fires; changes to any other property do not restart capture.
    /// </summary>
    protected override void OnTriggerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.OnTriggerPropertyChanged(sender, e);
      if (e.PropertyName == "Condition" ||
        e.PropertyName == "Timeout" ||
        e.PropertyName == "TimeoutEnabled")
      {
        this.RestartCapture(e.PropertyName);
      }
    }
    #endregion Methods

    #region Properties

    protected override String DefaultNamePrefix
    {
      get { return Resources.stringPlatformTrigger; }
    }

    [Browsable(false)]
    public Boolean IsAdvancedTriggered
    {
      get
      {
        Boolean rv = false;
        // Platform is null when the parent chain is missing, and in that case the trigger never
        // counts as advanced.
        if (this.Platform != null)
        {
          rv = this.Platform.RasterCapabilities == RasterCapabilities.Advanced;
        }
        // Requires both an advanced-capable platform and ConfigurationEnabled; this value feeds
        // the DependencyInvokeBinding on Condition, Timeout and TimeoutEnabled.
        return rv && this.ConfigurationEnabled;
      }
    }

    [Browsable(false)]
    public PlatformTriggers Parent { get; set; }

    /// <summary>
    /// Base removal runs first; then, if there is an owning collection, it drops this trigger.
    /// </summary>
    public override void Remove()
    {
      base.Remove();
      if (Parent != null)
      {
        Parent.RemovePlatformTrigger(this);
      }
    }

    [Browsable(false)]
    public IPlatformTriggerVariableMappings VariableMappings
    {
      get
      {
        return this.variableMappings;
      }
    }

    [LocalizableDisplayNameAttribute("MEASUREMENTCONFIGURATION_DISPLAYNAME_PLATFORMTRIGGER_CONDITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
    LocalizableDescriptionAttribute("MEASUREMENTCONFIGURATION_DESCRIPTION_PLATFORMTRIGGER_CONDITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
    LocalizableCategoryAttribute("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
    SortOrder(-5),
    HelpID(343932931),
    DependencyBindingAttribute("A37F4C71-E379-4fca-8C09-4BD425741CCF", true),
    DependencyInvokeBindingAttribute("IsAdvancedTriggered",true)
    ]
    public String Condition
    {
      get
      {
        return this.condition;
      }
      set
      {
        // Skips equal values and any nested call made while a change is in progress, so handlers
        // that react to the Condition notification cannot re-enter.
        if (this.Condition != value && !this.conditionChanging)
        {
          this.conditionChanging = true;
          this.condition = value;
          // The notification is raised before CanBeEnabled and Enabled are updated, so handlers
          // see the new text together with the old enable state.
          this.RaisePropertyChanged("Condition");
          // Null is treated as empty and whitespace is trimmed, so a condition of "   " counts as
          // blank: CanBeEnabled becomes false and Enabled is forced off.
          String newValue = (this.condition ?? String.Empty).Trim();

          this.CanBeEnabled = (newValue.Length != 0);
          if (String.IsNullOrEmpty(newValue))
          {
            this.Enabled = false;
          }
          ProjectExperiment.Instance.SetExperimentModified();
          this.SetRasterContainerModified();
          this.conditionChanging = false;
        }
      }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_PLATFORMTRIGGER_TIMEOUT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
    LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_PLATFORMTRIGGER_TIMEOUT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
    LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
    DependencyBindingAttribute("A37F4C71-E379-4fca-8C09-4BD425741CCF", true),
    HelpID(343932932),
    DependencyBindingAttribute("F1C68FB8-DBC1-4ee9-BDDB-F1110EF383DE", true),
    DependencyInvokeBindingAttribute("IsAdvancedTriggered",true),
    SortOrder(-7),
    RangeCheck(0, Double.MaxValue)
    ]
    public Double Timeout
    {
      get
      {
        return timeout;
      }
      set
      {
        // Zero is accepted, matching the RangeCheck lower bound. A negative value throws before
        // any state or modified flag changes, and NaN also fails this comparison and throws. There
        // is no equality check, so assigning the current value still raises the change.
        if (value >= 0)
        {
          timeout = value;
          this.RaisePropertyChanged("Timeout");
          ProjectExperiment.Instance.SetExperimentModified();
          this.SetRasterContainerModified();
        }
        else
        {
          throw new ArgumentException();
        }
      }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_PLATFORMTRIGGER_TIMEOUTENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
    LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_PLATFORMTRIGGER_TIMEOUTENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
    LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
    SortOrder(-6),
    DependencyBindingAttribute("A37F4C71-E379-4fca-8C09-4BD425741CCF", true),
    HelpID(343932982),
    DependencyMaster("F1C68FB8-DBC1-4ee9-BDDB-F1110EF383DE"),
    DependencyInvokeBindingAttribute("IsAdvancedTriggered",true)
    ]
    public Boolean TimeoutEnabled
    {
      get
      {
        return this.timeoutEnabled;
      }
      set
      {
        // No equality check: assigning the current value still raises the change and marks the
        // experiment modified.
        this.timeoutEnabled = value;
        this.RaisePropertyChanged("TimeoutEnabled");
        ProjectExperiment.Instance.SetExperimentModified();
        this.SetRasterContainerModified();
      }
    }

    [Browsable(false)]
    public Boolean UsesSimpleCondition
    {
      // True only for a non-null condition that is a single posedge or negedge call with a numeric
      // value, e.g. "negedge(Speed, 100)"; an empty condition gives false.
      get { return (this.condition != null) && SimpleConditionRegEx.IsMatch(this.condition); }
    }

    [Browsable(false)]
    public IPlatform Platform
    {
      get
      {
        IPlatform temp = null;
        // Walks trigger to PlatformTriggers to Platform. The result is null if either link is
        // missing or if the grandparent does not implement IPlatform.
        if ((this.Parent != null) && (this.Parent.Parent != null))
        {
          temp = this.Parent.Parent as IPlatform;
        }
        return temp;
      }
    }
    #endregion

    #region ITrigger

    public override Boolean IsDefaultTrigger
    {
      get
      {
        // The trigger counts as default only if the base agrees and it has no condition, zero
        // delay, zero timeout, timeout disabled and no variable mappings; any one of these
        // settings makes it non-default.
        return base.IsDefaultTrigger && String.IsNullOrEmpty(this.Condition) && this.Delay == 0 && (this.Timeout == 0) && !this.TimeoutEnabled && this.VariableMappings.Count == 0;
      }
    }

    #endregion

    #region Invoker

    public virtual void Invoke(Double timestamp)
    {
      // For a triggered raster without multi-capture history, earlier occurrences are cleared so
      // that only the latest timestamp is kept. With history enabled, or for a raster that is not
      // a TriggeredRaster, occurrences accumulate.
      if (this.Raster is TriggeredRaster                                    // Capture OneShot 
        && !(this.Raster as TriggeredRaster).MultiCaptureHistoryEnabled)   // MultiCapture
      {
        this.ClearTriggerOccurrences();
      }

      this.AddTriggerOccurrence(timestamp);

      // The occurrence is stored before the event is raised, so handlers already find this
      // timestamp among the occurrences.
      this.RaiseTriggerOccurred(timestamp);
    }

    #endregion

    #region Context Menu

    public void CreateContextMenu(IExtensibleMenuItems items)
    {
      PlatformTriggerContextMenu.Create(items, this);
    }

    #endregion

    #region IDataErrorInfo

    [Browsable(false)]
    public String Error
    {
      get { return String.Empty; }
    }


    /// <summary>
    /// IDataErrorInfo lookup: only "Condition" and "AdvancedTriggerCheck" produce messages, and an
    /// empty condition is not checked at all. Whenever a message is returned, reading this indexer
    /// also disables the trigger as a side effect.
    /// </summary>
    public String this[String columnName]
    {
      get
      {
        String message = String.Empty;
        switch (columnName)
        {
          case "Condition":
            if (!String.IsNullOrEmpty(this.Condition))
            {
              message = this.CheckCondition(this.Condition);
            }
            break;
          // This column always returns the simple-edge-only message, so querying it always
          // disables the trigger.
          case "AdvancedTriggerCheck":
            message = Resources.stringOnlySimpleEdgeTriggerSupported;
            break;
        }
        if (message != String.Empty)
        {
          this.Enabled = false;
        }

        return message;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns an empty string when the condition is valid, otherwise a message. Syntax is checked
    /// first; on failure each reported error is formatted with its position and joined with CRLF.
    /// On success, every symbol used must have a variable mapping; for example, symbols a, b, c
    /// with only b mapped produce "a, c" wrapped in the not-in-aliases message. The simple-platform
    /// check runs only when every symbol is mapped.
    /// </summary>
    public String CheckCondition(String checkCondition)
    {
      String rv = String.Empty;

      String[] symbols;

      if (!DsDaqTCCWrapper.ValidateCondition(checkCondition, out symbols))
      {
        torneTec.Common.DaqTCC.DsDaqTCCWrapper.GetErrorInfos(out var tccErrorInfos);
        foreach (DsDaqTCCWrapper.DsSTccErrorInfo errorInfo in tccErrorInfos)
        {
          if (rv != String.Empty)
          {
            rv += "\r\n";
          }
          rv += String.Format(Resources.stringAppendPosition, errorInfo.ErrorMsg, errorInfo.Position);
        }
      }
      else
      {
        foreach (string symbol in symbols)
        {
          if (this.VariableMappings.FindBySymbol(symbol) == null)
          {
            if (rv != String.Empty)
            {
              rv += ", ";
            }
            rv += symbol;
          }
        }

        if (!String.IsNullOrEmpty(rv))
        {
          rv = string.Format(Resources.stringNotInAliasesList, rv);
        }

        if (String.IsNullOrEmpty(rv) && !string.IsNullOrEmpty(checkCondition))
        {
          // Platforms with Simple raster capabilities accept only the posedge/negedge form, while
          // Advanced or Unknown capabilities skip this check. Platform is dereferenced here, so
          // this path requires the trigger to be attached to a platform.
          if ((this.Platform.RasterCapabilities == RasterCapabilities.Simple) &&
            !SimpleConditionRegEx.IsMatch(checkCondition))
          {
            rv = Resources.stringOnlySimpleConditions;
          }
        }
      }
      return rv;
    }

    #endregion

    /// <summary>
    /// Only notifies Disposing subscribers and releases nothing else; each call raises the event
    /// again.
    /// </summary>
    public void Dispose()
    {
      if (Disposing != null)
      {
        Disposing(this, new EventArgs());
      }
    }
    
    #region IAutomationObjectProvider

    object torneTec.Common.Automation.Implementation.IAutomationObjectProvider.AutomationObject
    {
      // A new automation wrapper is created on each access rather than one cached instance.
      get { return new TriggerAutomation(this); }
    }

    #endregion IAutomationObjectProvider
  }
}
