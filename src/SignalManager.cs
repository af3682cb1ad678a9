/*
 * Keeps a registry of signal origins, one per pair of raster container (a platform or data logger)
 * and variable identifier, and creates signals on demand from several entry points. These entry
 * points are identifier lists, serialized SignalInfo entries, the Variables context menu buttons
 * and variable connection changes. For calculated variables it creates the input signals first and
 * records each origin's direct input origins, which UpdateCalculatedVariables rebuilds after every
 * signal creation. Collection change handlers drop origins whose platform or data logger is
 * removed, and identifier or display name changes re-key the affected origins. Signals queued for
 * deletion are removed only once measuring stops.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using torneTec.Common.MessageHandler;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Common.Types.Collections;
using torneTec.Common.Types.Utilities;
using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.ProgressBar;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.ControlDesk.VariablesManagementInterfaces.StateManager;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.Common.BasicVarDesc;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Manager.DataLogging;
using torneTec.Common.Automation;
using torneTec.Common.ExtensibleContextMenus;

namespace torneTec.MeasurementConfiguration.Manager
{
  /// <summary>
  /// Owns the origin registry for the measurement signal list; all signal creation and lookup goes
  /// through it, so the registry key and each origin's Key must stay in step.
  /// </summary>
  class SignalManager
  {
    #region Fields

    // External menus
    private const string MenuKeyAddToMSL = "AddToMSL";
    /// <summary>
    /// These two keys are assigned to the context menu buttons created in
    /// ContextMenuServiceMenuInitialized.
    /// </summary>
    private const string MenuKeyRemoveFromMSL = "RemoveFromMSL";

    // Currently selected variables (required for external menus)
    private VariableIdentifier[] selectedVariables;

    /// <summary>
    /// Cast from the IPlatforms passed to the constructor; its AllPlatforms together with
    /// dataLoggers forms the set of raster containers searched by name.
    /// </summary>
    private Platforms platforms;

    /// <summary>
    /// Non-null only while CreateSignals(IEnumerable&lt;SignalInfo&gt;) runs; InsertInputSignals
    /// reads it to restore input signals from the serialized entries instead of deriving their
    /// rasters.
    /// </summary>
    private IEnumerable<SignalInfo> signalInfos;

    /// <summary>
    /// Keyed by container and identifier; each value must be stored under its own Key, so any
    /// change that alters an origin's Key has to remove the entry first and add it again
    /// afterwards.
    /// </summary>
    private readonly Dictionary<Pair<IRasterContainer, VariableIdentifier>, ISignalOriginInternal> signalOrigins = new Dictionary<Pair<IRasterContainer, VariableIdentifier>, ISignalOriginInternal>();

    /// <summary>
    /// Maps a calculated variable's origin to the origins of its direct inputs; the whole list is
    /// replaced by UpdateInputSignals, and the keys decide which origins UpdateCalculatedVariables
    /// refreshes.
    /// </summary>
    private Dictionary<ISignalOrigin, List<ISignalOrigin>> inputVariables = new Dictionary<ISignalOrigin, List<ISignalOrigin>>();

    /// <summary>
    /// Removals from this collection are caught by OnDataLoggersChanged, which drops the logger's
    /// origins.
    /// </summary>
    private ObservableCollection<DataLogger> dataLoggers = new ObservableCollection<DataLogger>();

    /// <summary>
    /// A set, so queuing the same signal twice has no effect; it is emptied when measuring stops.
    /// </summary>
    private HashSet<ISignalInternal> signalsToBeDeleted = new HashSet<ISignalInternal>();
    #endregion Fields

    #region Properties

    /// <summary>
    /// Origins that have no signals stay in the dictionary but are hidden here; the filter runs
    /// again on each enumeration, so callers see the current state.
    /// </summary>
    public IEnumerable<ISignalOriginInternal> SignalOrigins
    {
      // Lazily evaluated: enumerating this while signalOrigins is changed would fail, so callers
      // that mutate take a snapshot first.
      get { return signalOrigins.Values.Where(origin => origin.Signals.Count > 0); }
    }

    /// <summary>
    /// Fetched once in the constructor and used for identifier conversion and access to the active
    /// experiment.
    /// </summary>
    private IVariablesManagement VariablesManagement { get; }

    /// <summary>
    /// Returns all data loggers
    /// </summary>
    public IEnumerable<DataLogger> DataLoggers
    {
      // Hands out the live collection rather than a copy, so later additions and removals are
      // visible to callers.
      get { return dataLoggers; }
    }

    #endregion Properties


    #region Public methods

    /// <summary>
    /// The argument must be a Platforms instance; the as-cast otherwise leaves the field null and
    /// the subscription on the next line cannot be made.
    /// </summary>
    public SignalManager(IPlatforms platforms)
    {
      this.platforms = platforms as Platforms;
      // OnPlatformsChanged drops the origins of removed platforms and follows nested Mp platform
      // collections.
      this.platforms.RegisterCollectionChanged(OnPlatformsChanged);

      // Only removals matter to OnDataLoggersChanged; additions need no bookkeeping.
      this.dataLoggers.RegisterCollectionChanged(OnDataLoggersChanged);

      this.VariablesManagement = ServiceAccess.GetService<torneTec.ControlDesk.VariablesManagementInterfaces.IVariablesManagement>();
      // The measuring flag controls when queued signal deletions are carried out, see
      // OnIsMeasuringChanged.
      MeasurementSignalList.Instance.Acquisition.IsMeasuringChanged += OnIsMeasuringChanged;

      // monitor variable state changes for connecting/disconnecting signals
      IVariableStateManager variableStateManager = ServiceAccess.GetService<IVariablesManagement>().VariableStateManager;
      // Connection state changes can create signals automatically or mark them for checking, see
      // OnVariableStateChanged.
      variableStateManager.VariableStateChanged += OnVariableStateChanged;

      // monitor changes of the variable description file path
      IVariablesManagement varMgmt = ServiceAccess.GetService<IVariablesManagement>();
      // Identifier changes alter origin keys, so the registry must be re-keyed in
      // OnVariableIdentifierChanged.
      varMgmt.VariableIdentifierChanged += OnVariableIdentifierChanged;


      // ControlDesk external menu service
      IExtensibleContextMenuService contextMenuService = ServiceAccess.GetService<IExtensibleContextMenuService>();

      // The menu service is optional; without it the add and remove buttons are never created and
      // selectedVariables stays null.
      if (contextMenuService != null)
      {
        // The buttons are created lazily, when the service initializes each menu.
        contextMenuService.MenuInitialized += new MenuInitializedEventHandler(this.ContextMenuServiceMenuInitialized);
      }

    }

    /// <summary>
    /// Works on a ToList snapshot because the loop removes and adds dictionary entries while it
    /// runs.
    /// </summary>
    private void OnVariableIdentifierChanged(object sender, VariableIdentifierChangedEventArgs e)
    {
      // Path of variable description file changed.
      // Update Signal Origin accordingly.
      foreach (ISignalOriginInternal orig in signalOrigins.Values.Where(orig => orig.VariableIdentifier == e.OldIdentifier).ToList())
      {
        // The entry is removed under the old Key before UpdateIdentifier changes it; afterwards
        // the old entry could no longer be found.
        signalOrigins.Remove(orig.Key);
        orig.UpdateIdentifier(e.NewIdentifier);
        // Dictionary.Add throws ArgumentException if another origin already sits under the new
        // key.
        signalOrigins.Add(orig.Key, orig);
        orig.UpdateDisplayName();
      }
    }

    /// <summary>
    /// Adds a new data logger
    /// </summary>
    /// <param name="dataLogger"></param>
    public void AddDataLogger(DataLogger dataLogger)
    {
      // Raises CollectionChanged; OnDataLoggersChanged ignores additions.
      dataLoggers.Add(dataLogger);
    }

    /// <summary>
    /// Removes a data logger
    /// </summary>
    /// <param name="dataLogger"></param>
    public void RemoveDataLogger(DataLogger dataLogger)
    {
      // Raises CollectionChanged, so OnDataLoggersChanged removes every origin whose
      // RasterContainer is this logger.
      dataLoggers.Remove(dataLogger);
    }

    /// <summary>
    /// Removes the data logger(s) corresponding to "platform"
    /// </summary>
    /// <param name="platform"></param>
    public void RemoveDataLoggers(IPlatform platform)
    {      
        // ToArray takes a snapshot because RemoveDataLogger changes dataLoggers during the loop;
        // Platform is compared by reference.
        foreach (DataLogger dl in dataLoggers.Where(dl => dl.Platform == platform).ToArray())
        {
          RemoveDataLogger(dl);
        }
      }
    

    /// <summary>
    /// Flattens the rasters of all platforms and data loggers, keeps only raster groups, and
    /// returns the first group whose Rasters contains the given raster, or null if there is none.
    /// </summary>
    public IRasterGroup GetRasterGroup(IRaster raster)
    {
      return platforms.AllPlatforms.OfType<IRasterContainer>()
        .Concat(dataLoggers).SelectMany(rc => rc.Rasters).OfType<IRasterGroup>()
        .FirstOrDefault(rg => rg.Rasters.Contains(raster));
    }
    /// <summary>
    /// Creates one signal per identifier and collects a message for each identifier that is
    /// unsupported or fails, then shows all messages under a single parent. Identifiers that do not
    /// resolve are skipped without a message.
    /// </summary>
    public void CreateSignals(List<VariableIdentifier> variableIdentifiers,
      string rasterContainerName, string rasterName)
    {
      // Set to true once any signal is created on a container that is not a DataLogger; at the end
      // this triggers AskRestartMeasuring.
      bool loggerChanged = false;
      IProgressWindow progressWindow = null;
      IProgressContext progressContext = null;
      IRasterContainer[] platformsAndLoggers = platforms.AllPlatforms.OfType<IRasterContainer>().Concat(dataLoggers).ToArray();
      // A progress window is shown only for more than 100 identifiers; otherwise progressContext
      // stays null and IncrementProgressBar does nothing.
      if (variableIdentifiers.Count > 100)
      {
        var factory = ServiceAccess.GetService<IProgressWindowFactory>();
        // Automated runs still get a progress context, but the window stays invisible.
        var startBehavior = AutomationFlag.IsAutomated ? StartBehavior.Invisible : StartBehavior.Visible;
        progressWindow = factory.CreateProgressWindow(startBehavior);
        progressContext = progressWindow.GetContext();
        progressContext.Title = Resources.stringProgressBarAddVariables;

        progressContext.Minimum = 0;
        // One step per identifier, so Value reaches Maximum only if every identifier resolves.
        progressContext.Maximum = variableIdentifiers.Count;
        progressContext.ValueText = "0 %";
        progressWindow.SafeShow();
      }

      // Paired with EndVoScope after the loop; every signal creation in the loop happens inside
      // this scope.
      MeasurementSignalList.BeginVoScope();
      var messages = new List<IMessage>();
      foreach (VariableIdentifier identifier in variableIdentifiers)
      {
        var v = identifier;
        // A per-iteration copy, because the container name may be replaced for this variable only
        // and the lambdas below capture it.
        string rasterContainerNameForSignal = rasterContainerName;
        IVariable variable;
        // Identifiers that do not resolve are skipped entirely: no message and no progress step.
        if (VariablesManagement.IdentifierConverter.TryResolve(ref v, out variable))
        {
          // The struct check runs first and the dynamic axis point check only if it passes; a
          // non-null result means no signal is created, but the message is collected.
          IMessage message = MeasurementSignalList.CheckStruct(variable) ?? MeasurementSignalList.CheckDynamicAxisPoints(variable);
          if (message == null)
          {
            // Looked up by the requested name, which can be empty (the menu passes string.Empty),
            // so this may be null; it is only used to detect Mp containers below.
            IRasterContainer rasterContainer = platformsAndLoggers.FirstOrDefault(p => p.Name == rasterContainerNameForSignal);
            IRasterContainer memberRasterContainer = null;

            // check these for backwards compatibility, actually rasterContainerName should now always be
            // null or the container should not match
            // ensure signals are created below calculated variables platform (the platform can also be a logger)
            if (variable is ICalculatedVariable)
            {
              // This local shadows the field. Calculated variables always go to the calculated
              // variables platform, whatever name was requested.
              Platforms platforms = (Platforms)MeasurementSignalList.Instance.Acquisition.Platforms;
              rasterContainerNameForSignal = platforms.CalculatedVariablesPlatform.Name;
            }

            // backwards compatibility Mp: platform may actually read from higher level platform
            MpPlatform mpRasterContainer;
            // For an Mp platform, the member platform named by the variable description's platform
            // id takes precedence over the requested container.
            if ((mpRasterContainer = rasterContainer as MpPlatform) != null)
            {
              string memberPlatformId = VariablesManagement.ActiveExperiment.GetPlatformIdOfVariableDescription(variable.ParentContainerPart);
              memberRasterContainer = mpRasterContainer.Platforms.FirstOrDefault(p => p.Name == memberPlatformId);
            }
            MpDataLogger mpLogger;
            // The same redirection for an Mp data logger: the member logger whose Platform name
            // matches the platform id is chosen.
            if ((mpLogger = rasterContainer as MpDataLogger) != null)
            {
              string memberPlatformId = VariablesManagement.ActiveExperiment.GetPlatformIdOfVariableDescription(variable.ParentContainerPart);
              memberRasterContainer = mpLogger.DataLoggers.FirstOrDefault(d => d.Platform.Name == memberPlatformId);
            }

            if (memberRasterContainer != null)
            {
              rasterContainerNameForSignal = memberRasterContainer.Name;
            }

            // Reached when no name was given and no redirection applied, as with the menu's empty
            // name.
            if (string.IsNullOrEmpty(rasterContainerNameForSignal))
            {
              // as last resort, check ActiveExperiment for platform id prefix 
              rasterContainerNameForSignal = VariablesManagement.ActiveExperiment.GetPlatformIdOfVariableDescription(variable.ParentContainerPart);
            }
            // Any failure in this block becomes a SignalCreationFailed message: First throws when
            // no container has the name, and GetSignal throws for unresolvable or unsupported
            // variables.
            try
            {
              var signalIdentifier = new SignalIdentifier(v, rasterName);
              rasterContainer = platformsAndLoggers.First(p => p.Name == rasterContainerNameForSignal);
              GetSignal(rasterContainer, signalIdentifier);
              // Once true, it stays true.
              loggerChanged = loggerChanged || !(rasterContainer is DataLogger);
            }
            catch (Exception)
            {
              string id = VariablesManagement.ConnectionStringSerializer.Serialize(v);
              // The serialized connection string is reduced to its unique name for display in the
              // message.
              id = VariablesManagement.ConnectionStringSerializer.ExtractUniqueName(id);
              message = MessageHandlerAccess.MessageHandler.SubmitMessage(new SignalCreationFailed(id, rasterContainerNameForSignal, rasterName));
            }
          }
          if (message != null)
          {
            messages.Add(message);
          }
          // Only identifiers that resolve reach this step.
          IncrementProgressBar(progressContext);
        }
      }

      if (progressWindow != null)
      {
        progressWindow.SafeClose();
      }

      MeasurementSignalList.EndVoScope();

      // If SubmitMessage returns no parent, the collected messages are not displayed.
      if (messages.Any())
      {
        var parentMessage = MessageHandlerAccess.MessageHandler.SubmitMessage(new VariablesNotSupported());
        if (parentMessage != null)
        {
          foreach (var message in messages)
          {
            message.Parent = parentMessage;
          }
          MessageHandlerAccess.MessageHandler.DisplayMessages(parentMessage, parentMessage, Resources.stringDisplayModuleName);
        }
      }

      // Asked once after the whole batch rather than once per signal.
      if (loggerChanged)
      {
        MeasurementSignalList.Instance.AskRestartMeasuring();
      }
    }

    /// <summary>
    /// Advances by exactly one and shows Value divided by Maximum as a whole percentage, converted
    /// with Convert.ToUInt32, so at Value equal to Maximum the text reads "100 %".
    /// </summary>
    private void IncrementProgressBar(IProgressContext progressContext)
    {
      // workbench demands increment in steps of 1 only
      if (progressContext != null)
      {
        progressContext.Value = progressContext.Value + 1;
        double progressPercentCount = (progressContext.Value / progressContext.Maximum);
        progressContext.ValueText = $"{Convert.ToUInt32(progressPercentCount * 100)} %";
      }
    }

    /// <summary>
    /// This method is called when the external context menu service initializes a new menu.
    /// It inserts new menu and toolbar buttons for the Variable Browser context menu.
    /// </summary>
    private void ContextMenuServiceMenuInitialized(IExtensibleMenu menu)
    {
      // Only the variable browser's menu gets the buttons; every other menu key is left unchanged.
      if (menu.Context.MenuKey == "Variables")
      {
        // register MenuOpening event
        menu.MenuOpening += new MenuOpeningEventHandler(OnMenuOpening);

        // define menu group and add menu and toolbar items ("Add to MSL" and "Remove from MSL")
        menu.Items.SetGroupSeparator("MeasurementConfiguration", true);

        // add menu and toolbar items ("Add to MSL")
        IExtensibleMenuButton buttonAddToMSL = menu.Items.AddButtonToGroup(null, "MeasurementConfiguration");
        buttonAddToMSL.Key = SignalManager.MenuKeyAddToMSL;
        buttonAddToMSL.Caption = Resources.stringAddToMeasurementSignalListCaption;
        buttonAddToMSL.Description = Resources.stringAddToMeasurementSignalListDescription;
        // Execute runs the action and UpdateState decides whether the button is enabled; both read
        // selectedVariables, which is filled when the menu opens.
        buttonAddToMSL.Execute = OnAddToMSL;
        buttonAddToMSL.UpdateState = OnUpdateAddToMSL;
        // The help id is passed through as given.
        buttonAddToMSL.HelpId = "35219";

        // add menu and toolbar items ("Remove from MSL")
        IExtensibleMenuButton buttonRemoveFromMSL = menu.Items.AddButtonToGroup(null, "MeasurementConfiguration");
        buttonRemoveFromMSL.Key = SignalManager.MenuKeyRemoveFromMSL;
        buttonRemoveFromMSL.Caption = Resources.stringRemoveFromMeasurementSignalListCaption;
        buttonRemoveFromMSL.Description = Resources.stringRemoveFromMeasurementSignalListDescription;
        buttonRemoveFromMSL.Execute = OnRemoveFromMSL;
        buttonRemoveFromMSL.UpdateState = OnUpdateRemoveFromMSL;
        buttonRemoveFromMSL.HelpId = "49108";

        // register MenuClosed event
        menu.MenuClosed += new MenuClosedEventHandler(OnMenuClosed);
      }
    }

    /// <summary>
    /// This method is called every time the variable browser's context menu is about to open.
    /// It sets the <see cref="SignalManager.selectedVariables"/> property representing the identifiers
    /// of the currently selected variables to the selected variables of the variable browser.
    /// In case a variable in the variable browser is from a raster container (Mp to Mp communication), 
    /// it is resolved to a regular variable (identifier) using the IVariableIdentifierConverter service.
    /// </summary>
    private void OnMenuOpening(IExtensibleMenu menu, ref bool cancelOpen)
    {      
      // get variable identifiers of currently selected variables in variables browser
      var identifierConverter = ServiceAccess.GetService<IVariablesManagement>();
      // Filled fresh on every opening, so the buttons reflect the current browser selection.
      var selVariables = new List<VariableIdentifier>();
      foreach (var id in this.VariablesManagement.VariableBrowser.SelectedVariables)
      {
        // possibly resolve to standard variable identifier
        var identifier = id;
        IVariableReference variableReference;
        // A variable reached through a reference is replaced by the identifier of the variable it
        // refers to; all other identifiers are kept as they are.
        var resolvedIdentifier = identifierConverter.IdentifierConverter.TryResolveToReference(ref identifier, out variableReference)
          ? identifierConverter.IdentifierConverter.FromVariable(variableReference.ReferencedVariable)
          : identifier;
        selVariables.Add(resolvedIdentifier);
      }
      // Read by the four button handlers until OnMenuClosed resets it to null.
      selectedVariables = selVariables.ToArray();

    }
    

    /// <summary>
    /// Adds only selected variables whose origin does not yet have signals; for example, selecting
    /// A, A and B while A is already listed creates a signal only for B.
    /// </summary>
    private void OnAddToMSL(IExtensibleMenuButton button, IExtensibleMenuContext context)
    {
      if (button != null && selectedVariables != null)
      {
        // Removes duplicates; Except below would also collapse them.
        IEnumerable<VariableIdentifier> allSelected = selectedVariables.Distinct();
        IEnumerable<VariableIdentifier> alreadyAdded = SignalOrigins.Select(o => o.VariableIdentifier);
        List<VariableIdentifier> variableIdentifiers = allSelected.Except(alreadyAdded).ToList();
        // Empty container and raster names let CreateSignals pick the container through its
        // redirection and fallback rules.
        this.CreateSignals(variableIdentifiers, string.Empty, string.Empty);
      }
    }

    /// <summary>
    /// Starts disabled and is enabled only in full or BusNavigator standalone mode, when at least
    /// one selected variable is not yet listed and can be measured.
    /// </summary>
    private void OnUpdateAddToMSL(IExtensibleMenuButton button, IExtensibleMenuContext context)
    {
      if (button != null)
      {
        button.IsEnabled = false;
        if (ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive() && selectedVariables != null)
        {
          // Update enabled/disabled state of menu and toolbar button based on the currently selected variables
          var containedVariables = new HashSet<VariableIdentifier>(SignalOrigins.Select(o => o.VariableIdentifier));
          // The HashSet makes each Contains test cheap for large selections.
          button.IsEnabled = selectedVariables.Any(v => !containedVariables.Contains(v) && MeasurementSignalList.CanBeMeasured(v));
        }
      }
    }

    /// <summary>
    /// Intersect keeps only selected variables that have origins with signals, each listed once;
    /// all deletions run inside a single VoScope.
    /// </summary>
    private void OnRemoveFromMSL(IExtensibleMenuButton button, IExtensibleMenuContext context)
    {
      if (button != null && selectedVariables != null)
      {
        IEnumerable<VariableIdentifier> allSelected = selectedVariables.Distinct();
        IEnumerable<VariableIdentifier> alreadyAdded = SignalOrigins.Select(o => o.VariableIdentifier);
        List<VariableIdentifier> variableIdentifiers = allSelected.Intersect(alreadyAdded).ToList();
        MeasurementSignalList.BeginVoScope();
        foreach (VariableIdentifier variableIdentifier in variableIdentifiers)
        {
          DeleteVariable(variableIdentifier);
        }
        MeasurementSignalList.EndVoScope();
      }
    }

    /// <summary>
    /// Removal stays disabled while measuring, and also when the list has no origins with signals.
    /// </summary>
    private void OnUpdateRemoveFromMSL(IExtensibleMenuButton button, IExtensibleMenuContext context)
    {
      if (button != null)
      {
        button.IsEnabled = false;
        if (ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive() && selectedVariables != null)
        {
          // Update enabled/disabled state of menu and toolbar button based on the currently selected variables
          if (!MeasurementSignalList.Instance.Acquisition.IsMeasuring)
          {
            var containedVariables = new HashSet<VariableIdentifier>(SignalOrigins.Select(o => o.VariableIdentifier));
            // With no listed origins, no selection can match, so the button simply stays disabled.
            if (containedVariables.Any())
            {
              button.IsEnabled = selectedVariables.Any(v => containedVariables.Contains(v));
            }
          }
        }
      }
    }

    /// <summary>
    /// Only the Variables menu owns the selection; closing any other menu leaves it untouched.
    /// </summary>
    private void OnMenuClosed(IExtensibleMenu menu)
    {
      if (menu.Context.MenuKey == "Variables")
      {
        selectedVariables = null;
      }
    }

    /// <summary>
    /// Returns the stored list itself when one exists; for an unknown origin it returns a new empty
    /// list without storing it.
    /// </summary>
    public IEnumerable<ISignalOrigin> GetInputOrigins(ISignalOrigin calcOrigin)
    {
      List<ISignalOrigin> inputOrigins;
      if (!inputVariables.TryGetValue(calcOrigin, out inputOrigins))
      {
        inputOrigins = new List<ISignalOrigin>();
      }

      return inputOrigins;
    }

    /// <summary>
    /// Recursively yields direct inputs followed by their inputs; for example, if C has inputs A
    /// and B and B has input D, the result is A, B, D. It is evaluated lazily, relies on the input
    /// graph having no cycles, and may repeat origins that are shared.
    /// </summary>
    public IEnumerable<ISignalOrigin> GetTransitiveInputOrigins(ISignalOrigin calcOrigin)
    {
      var inputOrigins = GetInputOrigins(calcOrigin);
      var transitiveOrigins = inputOrigins.SelectMany((orig) => { return GetTransitiveInputOrigins(orig); });
      return inputOrigins.Concat(transitiveOrigins);
    }

    /// <summary>
    /// Only calculated variables are handled; any other origin is left out of inputVariables.
    /// </summary>
    public void UpdateInputSignals(ISignalOriginInternal origin)
    {
      ICalculatedVariable calcVar = origin.Variable as ICalculatedVariable;
      if (calcVar != null)
      {
        var newInputOrigins = new List<ISignalOrigin>();

        foreach (var input in calcVar.Inputs)
        {
          // Inputs that do not map to a variable are skipped.
          IVariable inputVar = MeasurementSignalList.GetVariableForInputSignal(input);

          // calculated variable may have inputs to itself, ignore, e.g. g = add(i1,g), g is an input here
          if (inputVar != null && inputVar != calcVar)
          {
            // find input signal
            var originInput = FindSignalOrigin(inputVar);

            // Inputs without an origin of their own are left out, so the list can be shorter than
            // calcVar.Inputs; a later call picks them up once their origins exist.
            if (originInput != null)
            {
              newInputOrigins.Add(originInput);
            }
          }
        }
        // Replaces any earlier list, and for a new origin adds the key, which makes it part of
        // later UpdateCalculatedVariables runs.
        inputVariables[origin] = newInputOrigins;
      }
    }

    public void UpdateCalculatedVariables()
    {
      // important to keep this list separate! Otherwise enumeration errors occur!
      var origins = inputVariables.Keys.OfType<ISignalOriginInternal>().ToList();

      // First pass: every input list is rebuilt before any rasters are recomputed, so the raster
      // update sees the current inputs of all origins.
      foreach (ISignalOriginInternal origin in origins)
      {
        UpdateInputSignals(origin);
      }

      foreach (var origin in origins)
      {
        // Second pass over the same snapshot; OfType above skipped any key that is not an
        // ISignalOriginInternal.
        origin.UpdateAvailableRasters();
      }

    }

    /// <summary>
    /// Covers every origin, including those without signals that SignalOrigins hides.
    /// </summary>
    public void UpdateAvailableRasters()
    {
      foreach (var origin in signalOrigins.Values)
      {
        origin.UpdateAvailableRasters();
      }
    }

    /// <summary>
    /// Queued signals are only removed when measuring stops; see OnIsMeasuringChanged.
    /// </summary>
    public void AddSignalToBeDeleted(ISignalInternal signal)
    {
      signalsToBeDeleted.Add(signal);
    }

    /// <summary>
    /// Used when a signal is needed again before measuring ends, so it survives the stop.
    /// </summary>
    public void RemoveSignalToBeDeleted(ISignalInternal signal)
    {
      signalsToBeDeleted.Remove(signal);
    }
    #endregion Public methods

    #region Private methods
    /// <summary>
    /// Acts only on the transition to not measuring; while measuring, queued signals stay in place.
    /// </summary>
    private void OnIsMeasuringChanged(object sender, EventArgs e)
    {
      if (!MeasurementSignalList.Instance.Acquisition.IsMeasuring)
      {
        // Signals are processed in descending order of their origins under
        // InputDependencyComparer; signals that still have clients are skipped.
        foreach (ISignalInternal signal in signalsToBeDeleted.OrderByDescending(sig => sig.Origin, new InputDependencyComparer()))
        {
          if (!signal.HasClients)
          {
            signal.Remove();
          }
        }
        // The set is cleared even for skipped signals, so those are not retried at the next stop.
        signalsToBeDeleted.Clear();
      }
    }

    /// <summary>
    /// Also subscribed to every nested Mp platform collection, so removals from a nested collection
    /// drop that platform's origins as well.
    /// </summary>
    private void OnPlatformsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.NewItems != null)
      {
        foreach (var platform in e.NewItems.OfType<MpPlatform>())
        {
          platform.Platforms.CollectionChanged += OnPlatformsChanged;
        }
      }
      if (e.OldItems != null)
      {
        // Each removed item is cast to Platform by the foreach statement.
        foreach (Platform platform in e.OldItems)
        {
          MpPlatform mpPlatform;

          if ((mpPlatform = platform as MpPlatform) != null)
          {
            // Unsubscribes so a removed Mp platform no longer reaches this handler.
            mpPlatform.Platforms.CollectionChanged -= OnPlatformsChanged;
          }
          // Snapshot list, because entries are removed during the loop; the input list of each
          // removed origin is discarded too.
          foreach (var orig in new List<ISignalOriginInternal>(signalOrigins.Values.Where(orig => orig.Platform == platform)))
          {
            signalOrigins.Remove(orig.Key);
            inputVariables.Remove(orig);
          }
        }
      }
    }

    /// <summary>
    /// Handles only removals; the signals of a removed logger disappear together with their
    /// origins.
    /// </summary>
    private void OnDataLoggersChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.OldItems != null)
      {
        foreach (DataLogger dataLogger in e.OldItems)
        {
          // ToArray snapshot, because removing entries while enumerating Values would throw.
          foreach (var orig in signalOrigins.Values.Where(orig => orig.RasterContainer == dataLogger).ToArray())
          {
            signalOrigins.Remove(orig.Key);
          }
        }
      }
    }

    /// <summary>
    /// Restores serialized signals. The infos are kept in the field so InsertInputSignals can
    /// recreate input signals on the rasters they were saved with, and the field is reset to null
    /// at the end.
    /// </summary>
    public void CreateSignals(IEnumerable<SignalInfo> signalInfos)
    {
      this.signalInfos = signalInfos;
      foreach (var signalInfo in signalInfos)
      {
        try
        {
          // Signals are created as not temporary and with their input signals; the Active state is
          // copied from the serialized entry.
          var signal = GetSignal(signalInfo.PlatformName, signalInfo.RasterName, signalInfo.VariableName, false, true);
          if (signal != null)
          {
            signal.Origin.Active = signalInfo.Active;
          }
        }
        catch (Exception)
        {
          // Each failure is reported on its own, with the platform's display name if the name
          // provider service is available, else the raw name.
          string displayName = signalInfo.PlatformName;
          var platformNameMapper = ServiceAccess.GetService<torneTec.Common.PlatformServices.IPlatformNameProvider>();
          if (platformNameMapper != null)
          {
            displayName = platformNameMapper.GetPlatformDisplayName(displayName);
          }
          var message = new SignalCreationFailed(signalInfo.VariableName, displayName, signalInfo.RasterName);
          var parentMessage = MessageHandlerAccess.MessageHandler.SubmitMessage(message);
          MessageHandlerAccess.MessageHandler.DisplayMessages(parentMessage, null, Resources.stringDisplayModuleName);
        }
      }
      this.signalInfos = null;
    }

    /// <summary>
    /// For a member platform with a description file, the name is prefixed with the file name minus
    /// ".trc"; for example, "engine.trc" and "x" give "engine/x". The identifier uses the parent
    /// platform's name, or "__Calculated" when the name is null, but the lookup key uses the member
    /// platform itself.
    /// </summary>
    public ISignalOriginInternal FindSignalOrigin(Platform platform, string variableName)
    {
      if (platform.ParentPlatform != null && platform.VariableDescriptionFileName != null)
      {
        variableName = platform.VariableDescriptionFileName.Replace(".trc", string.Empty) + "/" + variableName;
      }
      var containerPlatform = platform.ParentPlatform ?? platform;
      var variableIdentifier = this.VariablesManagement.IdentifierConverter.FromIdentifierComponents(containerPlatform.Name ?? "__Calculated", null, variableName);
      // An invalid identifier means no origin can exist, so null is returned without a lookup.
      if (variableIdentifier == VariableIdentifier.Invalid)
      {
        return null;
      }
      ISignalOriginInternal signalOrigin = this.FindSignalOrigin(platform, variableIdentifier);

      return signalOrigin;
    }

    /// <summary>
    /// Converts the variable to its identifier and looks it up under the given container.
    /// </summary>
    public ISignalOriginInternal FindSignalOrigin(IRasterContainer rasterContainer, IVariable variable)
    {
      VariableIdentifier variableIdentifier = this.VariablesManagement.IdentifierConverter.FromVariable(variable);
      ISignalOriginInternal signalOrigin = this.FindSignalOrigin(rasterContainer, variableIdentifier);

      return signalOrigin;
    }

    /// <summary>
    /// The container is not given here; it comes from MeasurementSignalList.GetPlatform for the
    /// variable's identifier.
    /// </summary>
    public ISignalOriginInternal FindSignalOrigin(IVariable variable)
    {
      VariableIdentifier variableIdentifier = this.VariablesManagement.IdentifierConverter.FromVariable(variable);
      var platform = MeasurementSignalList.Instance.GetPlatform(variableIdentifier);
      ISignalOriginInternal signalOrigin = this.FindSignalOrigin(platform, variableIdentifier);

      return signalOrigin;
    }

    /// <summary>
    /// An exact lookup by container and identifier; it never creates an origin and returns null
    /// when none exists.
    /// </summary>
    public ISignalOriginInternal FindSignalOrigin(IRasterContainer rasterContainer, VariableIdentifier identifier)
    {
      var key = new Pair<IRasterContainer, VariableIdentifier>(rasterContainer, identifier);
      ISignalOriginInternal signalOrigin;
      if (signalOrigins.TryGetValue(key, out signalOrigin))
      {
        return signalOrigin;
      }
      return null;
    }

    /// <summary>
    /// Returns null when the origin or the signal for the raster does not exist; it never creates
    /// anything.
    /// </summary>
    public ISignalInternal FindSignal(string platformName, string rasterName, string variableName)
    {
      ISignalInternal signal = null;
      // Strips an Mp path prefix, which can change both the platform name and the variable name.
      MeasurementSignalList.Instance.TranslateFromMpPath(ref platformName, ref variableName, false);

      // should never happen
      if (platformName == null)
      {
        platformName = "__Calculated";
      }

      // platformName cannot be null, otherwise FirstOrDefault will return first platform in the collection
      Platform platform = ((Platforms)MeasurementSignalList.Instance.Acquisition.Platforms).AllPlatforms.FirstOrDefault(p => p.Name == platformName);
      ISignalOriginInternal origin = this.FindSignalOrigin(platform, variableName);
      if (origin != null)
      {
        signal = origin.FindSignal(rasterName);
      }

      return signal;
    }

    /// <summary>
    /// Returns the existing signal or creates the origin and signal as needed, and creates input
    /// signals for calculated variables when createInputSignals is true. It throws for unknown
    /// containers, missing variable objects and unsupported struct or dynamic axis point variables.
    /// </summary>
    public ISignalInternal GetSignal(string rasterContainerName, string rasterName, string variableName, bool temporary = false,
      bool createInputSignals = true)
    {
      if (rasterContainerName == null)
      {
        // should never happen
        Platforms platforms = (Platforms)MeasurementSignalList.Instance.Acquisition.Platforms;
        rasterContainerName = platforms.CalculatedVariablesPlatform.Name;
      }

      // A null raster is treated as the empty raster name.
      rasterName = rasterName ?? string.Empty;

      // remove mp prefix if it exists
      MeasurementSignalList.Instance.TranslateFromMpPath(ref rasterContainerName, ref variableName, false);

      // raster container could be any kind of rasterContainer platform(cockpit, data logger, etc.).
      var allRasterContainers = platforms.AllPlatforms.OfType<IRasterContainer>().Concat(DataLoggers);
      // First throws InvalidOperationException when no container has the name, which callers such
      // as CreateSignals turn into a failure message.
      IRasterContainer rasterContainer = allRasterContainers.First(p => p.Name == rasterContainerName);

      // RasterContainer can be another Cockpit or a DataLogger
      _VariableObject varObject = VoCoordinator.GetVariableObject(rasterContainer.Platform.Name, variableName);

      if (varObject == null || varObject.Variable == null)
      {
        // An ArgumentException here is what callers catch to report that the signal could not be
        // created.
        throw new ArgumentException();
      }

      IVDVariable variable = (IVDVariable)varObject.Variable;

      // The checks and the origin lookup below need the modern variable wrapping the legacy
      // description.
      IVariable variableForLegacyVariable = this.VariablesManagement.VarDescWrapperConverter.GetModernForLegacy(variable);

      IMessage msg = MeasurementSignalList.CheckDynamicAxisPoints(variableForLegacyVariable) ??
                     MeasurementSignalList.CheckStruct(variableForLegacyVariable);
      if (msg != null)
      {
        // DynamicAxisPoint type and Struct Type variables are not supported in MSL,
        // do not create Signal
        throw new ArgumentException(msg.GetMessageText());
      }

      // create SignalOrigin (does not exist already)
      ISignalOriginInternal origin = this.FindSignalOrigin(rasterContainer, variableForLegacyVariable);
      // A new origin is registered immediately, so recursive calls for input or lookup signals
      // find it instead of creating a duplicate.
      if (origin == null)
      {
        origin = new SignalOrigin(rasterContainer, varObject);
        signalOrigins.Add(origin.Key, origin);
      }

      // create signals for input variables of a calculated variable
      if (origin.IsCalculated & createInputSignals)
      {
        ICalculatedVariable calcVar = (ICalculatedVariable)origin.Variable;
        this.InsertInputSignals(calcVar, rasterName);
        if (origin.Signals.Count == 0)
        {
          // needed to prevent duplicate signal creation when original creation of the input signal failed
          this.UpdateInputSignals(origin);
        }
        // Recomputed after inputs exist, because a calculated origin's available rasters depend on
        // its inputs.
        origin.UpdateAvailableRasters();
      }

      // LookUp1D* function does not have any input variable (but underlying dependency is added in the dll side).
      if (!MeasurementSignalList.Instance.Serializer.ConfiguringPlatform)
      {
        // Skipped while a platform is being configured; otherwise each lookup dependency gets its
        // own signal on the same container, with no raster name.
        foreach (IVariable dependency in MeasurementSignalList.GetLookupDependencyVariables(origin.Variable))
        {
          VariableIdentifier id = this.VariablesManagement.IdentifierConverter.FromVariable(dependency);
          GetSignal(rasterContainer, new SignalIdentifier(id, null), false, true);
        }
      }

      // get signal and update done
      ISignalInternal signal = origin.GetSignal(rasterName, temporary);
      // Runs after every creation, so the input lists and rasters of all calculated origins
      // reflect the new signal.
      UpdateCalculatedVariables();

      return signal;
    }

    /// <summary>
    /// Same flow as the name-based overload, but starting from an identifier; it throws
    /// ArgumentException when the identifier does not resolve or has no variable object.
    /// </summary>
    internal ISignalInternal GetSignal(IRasterContainer rasterContainer, SignalIdentifier identifier, bool temporary = false,
      bool createInputSignals = true)
    {
      // create signal based on serialized MP path name, raster name
      IVariableIdentifierConverter converter = this.VariablesManagement.IdentifierConverter;
      IVariable variable;
      var variableIdentifier = identifier.VariableIdentifier;
      if (!converter.TryResolve(ref variableIdentifier, out variable))
      {
        throw new ArgumentException();
      }

      _VariableObject varObject = VoCoordinator.GetVariableObject(identifier.VariableIdentifier);

      if (varObject == null || varObject.Variable == null)
      {
        throw new ArgumentException();
      }

      // handle no rasterName
      string rasterName = identifier.RasterName ?? string.Empty;

      IMessage msg = MeasurementSignalList.CheckDynamicAxisPoints(variable) ??
        MeasurementSignalList.CheckStruct(variable);
      if (msg != null)
      {
        // DynamicAxisPoint type and Struct Type variables are not supported in MSL,
        // do not create Signal
        throw new ArgumentException(msg.GetMessageText());
      }

      // create SignalOrigin (does not exist already)
      ISignalOriginInternal origin = this.FindSignalOrigin(rasterContainer, variable);
      if (origin == null)
      {
        origin = new SignalOrigin(rasterContainer, varObject);
        signalOrigins.Add(origin.Key, origin);
      }

      // create signals for input variables of a calculated variable
      variableIdentifier = identifier.VariableIdentifier;
      // Here the calculated check is taken from the identifier, not from the origin.
      if (variableIdentifier.IsCalculatedVariable & createInputSignals)
      {
        ICalculatedVariable calcVar = (ICalculatedVariable)origin.Variable;
        this.InsertInputSignals(calcVar, rasterName);
        if (origin.Signals.Count == 0)
        {
          // needed to prevent duplicate signal creation when original creation of the input signal failed
          this.UpdateInputSignals(origin);
        }
        origin.UpdateAvailableRasters();
      }

      // LookUp1D* function does not have any input variable (but underlying dependency is added in the dll side).
      if (!MeasurementSignalList.Instance.Serializer.ConfiguringPlatform)
      {
        foreach (IVariable dependency in MeasurementSignalList.GetLookupDependencies(origin.Variable))
        {
          VariableIdentifier id = this.VariablesManagement.IdentifierConverter.FromVariable(dependency);
          // Lookup dependency signals are requested with an empty raster name.
          var signalIdentifier = new SignalIdentifier(id, string.Empty);
          GetSignal(rasterContainer, signalIdentifier, false, true);
        }
      }

      // get signal and update done
      ISignalInternal signal = origin.GetSignal(rasterName, temporary);
      // Keeps the input lists of calculated origins current after this creation.
      UpdateCalculatedVariables();

      return signal;
    }

    /// <summary>
    /// Finds the origin through the variable's own platform; returns null when the identifier does
    /// not resolve, no origin exists or the origin has no signal for the raster.
    /// </summary>
    internal ISignalInternal FindSignal(IRasterContainer rasterContainer, SignalIdentifier identifier)
    {
      ISignalInternal signal = null;

      IVariableIdentifierConverter converter = this.VariablesManagement.IdentifierConverter;
      IVariable variable;
      var variableIdentifier = identifier.VariableIdentifier;
      if (converter.TryResolve(ref variableIdentifier, out variable))
      {
        ISignalOriginInternal origin = this.FindSignalOrigin(variable);
        if (origin != null)
        {
          signal = origin.FindSignal(identifier.RasterName);
        }
      }

      return signal;
    }

    /// <summary>
    /// Creates the input signals of a calculated variable unless every input already has an origin
    /// with signals and a signal exists on the requested raster, either on the calculated platform
    /// or on any input. When creation is needed, every input is requested, not just the missing
    /// ones, and the recursive GetSignal calls cover nested calculated inputs.
    /// </summary>
    private void InsertInputSignals(ICalculatedVariable calcVar, string rasterName)
    {
      var msl = MeasurementSignalList.Instance;
      var converter = this.VariablesManagement.IdentifierConverter;
      string calcPlatformName = msl.GetPlatformName(calcVar);

      var inputVariables = VoCoordinator.GetInputVariables(calcVar);
      // Becomes false as soon as one input has no origin or an origin with no signals.
      bool existingInputOrigins = true;
      // True from the start if the calculated platform already has a raster with this name.
      bool existingSignalsForRaster = msl.GetRaster(calcPlatformName, rasterName) != null;
      foreach (var inputVariable in inputVariables)
      {
        // find input signal only useful for this config
        ISignalOrigin originInput = this.FindSignalOrigin(inputVariable);

        // for single O/I platforms and single queues only, find signals for caller raster
        if (originInput == null || originInput.Signals.Count == 0)
        {
          existingInputOrigins = false;
        }
        else
        {
          existingSignalsForRaster = existingSignalsForRaster || originInput.Signals.Any(sig => sig.Raster.Name == rasterName);
        }
      }

      // input signals do not exist
      if (!existingInputOrigins || !existingSignalsForRaster)
      {
        // Read once into a local; it is non-null only during a
        // CreateSignals(IEnumerable<SignalInfo>) run.
        var signalInfos = this.signalInfos;
        // create missing input signal, call this method again to create remaining sub signals
        foreach (var inputVariable in inputVariables)
        {
          string platformName = msl.GetPlatformName(inputVariable);
          string uniqueName = MeasurementSignalList.GetUniqueName(inputVariable);
          // restore input signals...
          if (signalInfos != null)
          {
            // ...either all of them we know for sure exist
            foreach (var signalInfo in signalInfos.Where(si => si.PlatformName == platformName && si.VariableName == uniqueName))
            {
              GetSignal(platformName, signalInfo.RasterName, uniqueName);
            }
          }
          else
          {
            // ...or derived from calcVar
            string impPointRaster = string.Empty;
            // An input takes the caller's raster only if that raster is valid for the input's
            // container; otherwise, or with an empty raster name, it is created on the empty
            // raster.
            if (rasterName.Length > 0)
            {
              var inputVarSignalId = new SignalIdentifier(converter.FromVariable(inputVariable), rasterName);
              var inputContainer = MeasurementSignalList.Instance.GetPlatform(inputVarSignalId.VariableIdentifier);
              if (msl.IsValidRaster(inputVariable, rasterName, inputContainer))
              {
                impPointRaster = rasterName;
              }
            }
            GetSignal(platformName, impPointRaster, uniqueName);
          }
        }
      }
    }

    /// <summary>
    /// Uses GetSignal, so asking for a buffer can create the signal and its origin; the result is
    /// null if the buffer is not that COM interface.
    /// </summary>
    public torneTec.COORDINAOTRINTERFACESLib2.ISignalBuffer GetSignalBuffer(string platformName, string variableName,
                                        string rasterName)
    {
      ISignalInternal signal = GetSignal(platformName, rasterName, variableName);

      if (signal == null)
      {
        return null;
      }
      else
      {
        return signal.SignalBuffer as torneTec.COORDINAOTRINTERFACESLib2.ISignalBuffer;
      }
    }

    #region Private rename/copy/remove helper methods

    /// <summary>
    /// Reacts to connection state changes only while a connection modification is in progress, and
    /// only for identifiers that are not references and have no MeasurementFileName. A disconnect
    /// can mark a signal for checking; a connect can create a signal for an offered variable.
    /// </summary>
    private void OnVariableStateChanged(object sender, VariableStateChangedEventArgs e)
    {
      IVariablesManagement vmgmt = ServiceAccess.GetService<IVariablesManagement>();

      foreach (VariableIdentifier varIdentifier in e.Variables)
      {
        var id = varIdentifier;
        IVariable variable;
        if (vmgmt.IdentifierConverter.TryResolve(ref id, out variable))
        {
          // Since && binds tighter than ||, this reads: an offered scalar, or an offered array, or
          // any calculated variable.
          bool isOfferedVariable = variable is IScalarVariable
            && (variable as IScalarVariable).Kind == VariableKind.OfferedVariable
            || variable is IArrayVariable
            && (variable as IArrayVariable).Kind == VariableKind.OfferedVariable
            || variable is ICalculatedVariable;
          IVariableReference varReference;
          bool variableIsMultiReferenceVariable = vmgmt.IdentifierConverter.TryResolveToReference(ref id, out varReference);
          bool connModification = ConnectionModificationNotifier.Instance.ConnectionModification;
          bool isSensitiveVariable = id.MeasurementFileName != null;
          bool isObservableVariable = MeasurementSignalList.Instance.GeneralProperties.AddAllVisualizedMeasurements;
          if (connModification && !variableIsMultiReferenceVariable && !isSensitiveVariable)
          {
            var signalIdentifier = new SignalIdentifier(id, null);
            IRasterContainer rasterContainer = MeasurementSignalList.Instance.GetPlatform(id);
            ISignalInternal signal = FindSignal(rasterContainer, signalIdentifier);

            // do this before signal creation, thus changing connection status of important variables affects does not auto create signals
            if (e.Property == StateProperty.IsConnected && !e.NewState)
            {
              // A signal is marked for checking only if its origin has at most one signal and it
              // is not already queued for deletion.
              if (signal != null && signal.Origin.Signals.Count <= 1 && !signalsToBeDeleted.Contains(signal))
              {
                ConnectionModificationNotifier.Instance.AddSignalToCheck(signal);
              }
            }

            bool needToCreateSignal = isOfferedVariable;

            // variables will be deleted after measurement ends
            if (e.Property == StateProperty.IsConnected && e.NewState)
            {
              // A signal is created only when none exists, and only for variables that are not
              // observable, or for all of them when AddAllVisualizedMeasurements is set.
              if (needToCreateSignal && signal == null && (!VoCoordinator.IsObservable(variable) || isObservableVariable))
              {
                signal = GetSignal(rasterContainer, signalIdentifier);
              }
              ConnectionModificationNotifier.Instance.RemoveSignalToCheck(signal);
              if (MeasurementSignalList.Instance.Acquisition.IsMeasuring)
              {
                // A signal queued for deletion during measuring is kept once its variable is
                // connected again.
                RemoveSignalToBeDeleted(signal);
              }
            }
            if (signal != null && signal.Origin != null)
            {
              // Lets bindings refresh the origin's IsConnected state after either kind of change.
              signal.Origin.RaisePropertyChanged("IsConnected");
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds the old key from the platform name and the old variable name; if an origin is stored
    /// under it, the origin is re-keyed after UpdateDisplayName, otherwise nothing happens.
    /// </summary>
    public void UpdateDisplayName(IVariable variable, string oldName)
    {
      string platformName = MeasurementSignalList.Instance.GetPlatformName(variable);
      VariableIdentifier oldId = this.VariablesManagement.IdentifierConverter.FromIdentifierComponents(platformName, null, oldName);
      var key = new Pair<IRasterContainer, VariableIdentifier>(MeasurementSignalList.Instance.GetPlatform(oldId), oldId);

      ISignalOriginInternal origin;
      if (signalOrigins.TryGetValue(key, out origin))
      {
        // The old entry is removed before the display name update changes origin.Key.
        signalOrigins.Remove(key);
        origin.UpdateDisplayName();
        this.signalOrigins.Add(origin.Key, origin);
      }
    }

    /// <summary>
    /// Unregisters the origin, drops its input list and then removes the origin itself; an
    /// identifier without an origin is ignored.
    /// </summary>
    public void DeleteVariable(VariableIdentifier variableIdentifier)
    {
      var key = new Pair<IRasterContainer, VariableIdentifier>(MeasurementSignalList.Instance.GetPlatform(variableIdentifier), variableIdentifier);

      ISignalOriginInternal origin;
      if (signalOrigins.TryGetValue(key, out origin))
      {
        signalOrigins.Remove(key);
        this.inputVariables.Remove(origin);
        origin.Remove();
      }
    }

    /// <summary>
    /// Same removal as DeleteVariable, but the origin is found from the variable through its own
    /// platform.
    /// </summary>
    public void DeleteCalculatedVariable(ICalculatedVariable variable)
    {
      ISignalOriginInternal origin = this.FindSignalOrigin(variable);
      if (origin != null)
      {
        signalOrigins.Remove(origin.Key);
        this.inputVariables.Remove(origin);
        origin.Remove();
      }
    }

    #endregion
    #endregion
  }
}
