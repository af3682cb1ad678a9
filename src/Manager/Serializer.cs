/*
 * Converts the measurement configuration between live objects and a tree of SectionTreeStorage
 * sections, in both directions. Writing either rebuilds the whole tree from the current signals,
 * platforms, data loggers, triggers, recorders and acquisition settings, or patches recorder start
 * indexes in a tree read earlier. Either way the tree is then handed to the stream. Reading is
 * split in two: DeserializeToMemory only parses the stream into expStorage, and the Deserialize
 * methods later apply parts of it to live objects as each platform comes up. Every section lookup
 * goes through GetMainSection, which reads expStorage while ExperimentLoading is set and otherwise
 * reads tmpStorage. tmpStorage is a snapshot taken by StartPlatformConfiguration(string), so a
 * platform being reconfigured gets its earlier signals, rasters and recorder entries back before
 * FinishPlatformConfiguration drops the snapshot.
 */
using torneTec.Common.Core;
using torneTec.Common.DataTypes;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.Common.PlatformServices;
using torneTec.Common.Serialization;
using torneTec.Common.Types.ExtensionMethods.EnumerableExtension;
using torneTec.Common.Types.Serialization;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.DataLogging;
using torneTec.ControlDesk.Rasters.Interfaces;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.DataLogging;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Manager.Recording;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.MeasurementConfiguration.Manager
{
    #region Serializer class

    /// <summary>
    /// Provides measurement instrument tree serialization mechanisms.
    /// </summary>
    internal class Serializer
    {
        #region Private Fields

        /// <summary>
        /// Extension fragments tested with string.Contains on stored file types in
        /// DeserializeStorageInformation. A stored type containing IdfExtension is replaced by the
        /// type that GetFileType returns for Mf4Extension.
        /// </summary>
        private const string IdfExtension = "idf";
        private const string Mf4Extension = "mf4";

        /// <summary>
        /// Tree that belongs to the experiment file. DeserializeToMemory fills it when reading,
        /// CreateSectionsTree rebuilds it when writing (or ModifySectionTree patches it), and
        /// GetMainSection reads it while ExperimentLoading is true. ClearExperimentStorage sets it
        /// to null; after that, Serialize outside the full mode starts a new tree holding only
        /// recorders.
        /// </summary>
        private SectionTreeStorage expStorage;
        /// <summary>
        /// Snapshot of the live configuration taken by StartPlatformConfiguration(string) when no
        /// experiment is being loaded or closed. GetMainSection reads it whenever ExperimentLoading
        /// is false, and FinishPlatformConfiguration() drops it. It has no acquisition section and
        /// none of the root keys NextUniqueKey, SortedColumn or SortAscending.
        /// </summary>
        private SectionTreeStorage tmpStorage;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the file filter for the XML file type import/export.
        /// </summary>
        public static string FilterXml => "XML files (*.xml)|*.xml";

        /// <summary>
        /// Gets or sets a value indicating whether the current experiment is being serialized.
        /// </summary>
        public bool ExperimentClosing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the current experiment is being loaded.
        /// </summary>
        public bool ExperimentLoading { get; set; }

        /// <summary>
        /// True between a StartPlatformConfiguration call and the parameterless
        /// FinishPlatformConfiguration; only this class sets it.
        /// </summary>
        internal bool ConfiguringPlatform { get; private set; }

        #endregion

        #region Static Helper Methods

        /// <summary>
        /// Reads stored flags that were written as numbers or booleans. The value first goes
        /// through Convert.ToInt32, so 0 gives false and any nonzero value such as 1 or 2 gives
        /// true, while a boolean true becomes 1 and then true. Text that Convert.ToInt32 cannot
        /// parse, such as "True", throws instead of converting.
        /// </summary>
        private static bool ToBoolean(object obj)
        {
            return Convert.ToBoolean(Convert.ToInt32(obj));
        }


        /// <summary>
        /// Retrieves the value for the specified <paramref name="key"/> from the <paramref
        /// name="section"/> and passes it to the conversion function. The result of the function is
        /// put to <paramref name="t"/> if the value was not <see langword="null"/>.
        /// </summary>
        private static void FillValue<T>(SectionTreeStorage section, string key, ref T t, Func<object, T> conv)
        {
            // Unlike the direct Convert calls elsewhere, a missing key leaves t at whatever the
            // caller put in it. For example, DeserializeRecorderSignals starts with recorded =
            // true, so a variable section without the Recorded key stays recorded.
            object obj = section[key];
            if (obj != null)
            {
                t = conv(obj);
            }
        }

        /// <summary>
        /// Retrieves the value for the specified <paramref name="key"/> from the <paramref
        /// name="section"/> and passes it to the conversion function. The result of the conversion
        /// function is then passed to the setter delegate if and only if the value was not <see
        /// langword="null"/>.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the value was not <see langword="null"/>, otherwise <see
        /// langword="false"/>.
        /// </returns>
        public static bool FillProp<T>(SectionTreeStorage section, string key, Action<T> setterFnc, Func<object, T> convFnc)
        {
            // Callers use the return value to tell a missing key from a stored one.
            // DeserializeStorageInformation checks for the idf fragment only when the file type
            // was present, and DeserializeTriggeredRaster applies a fallback auto repeat behavior
            // only when the key was absent. A missing key calls neither delegate, so the target
            // property keeps its current value.
            object obj = section[key];

            if (obj != null)
            {
                T val = convFnc(obj);
                setterFnc(val);
            }

            return (obj != null);
        }

        /// <summary>
        /// Indicates whether the specified trigger has been changed by the user or is in use.
        /// ControlDesk provides some default triggers automatically. Just one of them is used by default
        /// and it should only then be serialized if it was changed.
        /// </summary>
        private bool IsChangedOrUsed(Trigger trigger)
        {
            // Keeps a trigger that is not a default one, or one that any client references
            // (Clients.Length above zero). A default trigger with zero clients is left out of the
            // tree. This is the Where filter for platform, duration and sample count triggers
            // alike.
            return !trigger.IsDefaultTrigger || trigger.Clients.Length > 0;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Drops both trees, so every later GetMainSection lookup returns null until
        /// DeserializeToMemory, CreateSectionsTree or StartPlatformConfiguration(string) builds one
        /// again.
        /// </summary>
        internal void ClearExperimentStorage()
        {
            expStorage = null;
            tmpStorage = null;
        }

        private List<string> GetSignalPlatforms(string platformName)
        {
            // Looks up the live platform by name. For an MpPlatform the result lists its member
            // platform names; otherwise, including when no platform has that name, it is a
            // one-element list holding platformName itself. For example, an MpPlatform "M" with
            // members "A" and "B" yields ["A", "B"], and a plain platform "C" yields ["C"].
            var platform = MeasurementSignalList.Instance.Acquisition.Platforms.FirstOrDefault(p => p.Name == platformName) as MpPlatform;
            return platform != null ? platform.Platforms.Select(p => p.Name).ToList() : platformName.AsSingleEnumerable().ToList();
        }
        #endregion
        
        /// <summary>
        /// Specifies whether the platform was serialized into the currently loaded experiment
        /// file.
        /// </summary>
        /// <param name="platformName">The name of the platform.</param>
        /// <returns>
        /// <see langword="true"/> if the platform was serialized, otherwise <see langword="false"/>.
        /// </returns>
        public bool IsPlatformSerialized(string platformName)
        {
            // The answer depends on which tree GetMainSection picks: while ExperimentLoading is
            // set it checks the experiment file tree, otherwise the temporary snapshot. It returns
            // false when that tree is null or has no Platforms section. Only platform sections are
            // searched, not data logger sections.
            return GetPlatformSection(platformName) != null;
        }

        #region Platform (Un)loading Methods

        /// <summary>
        /// Has to be called before the platform is loaded.
        /// </summary>
        public void StartPlatformConfiguration()
        {
            // This overload takes no snapshot, so deserialization afterwards reads whatever tree
            // GetMainSection already selects.
            ConfiguringPlatform = true;
        }
        /// <summary>
        /// Has to be called before the platform is loaded.
        /// </summary>
        public void StartPlatformConfiguration(string platformName)
        {
            // Both overloads only raise the flag; clearing it is left to
            // FinishPlatformConfiguration().
            ConfiguringPlatform = true;

            // During experiment loading the data come from expStorage, and while closing nothing
            // is restored. A snapshot is therefore only taken for a reconfiguration while an
            // experiment is open.
            if (!ExperimentClosing && !ExperimentLoading)
            {
                // The snapshot must be taken before the platform is reloaded, because it records
                // signals, platforms, recorders and triggers as they are now.
                // FinishPlatformConfiguration(string) reads them back from this tree once the new
                // platform exists.
                CreateTemporaryTree();
                // Keeps the member names the platform has before reloading. If an MpPlatform's
                // members change from A, B to A, C, FinishPlatformConfiguration later restores
                // signals for A, C and B, so the stored entries of the dropped member B are
                // processed too.
                tmpStorage[SerializationTreeSection.OriginalPlatforms] = GetSignalPlatforms(platformName);
            }
        }

        /// <summary>
        /// Applies the stored data to a freshly loaded platform in a fixed order, then raises
        /// RaiseConfigurationFinished and clears the snapshot. Hardware polling and additional
        /// rasters are created first, because DeserializeRasterContainerProperties and
        /// DeserializeDisplayedRasters look raster names up in the container's Rasters and find no
        /// match for rasters that do not exist yet. After that, signals and recorder signals are
        /// restored for the union of current and snapshot member platforms, calculated variables
        /// are updated, displayed rasters are set, and data loggers are rebuilt.
        /// </summary>
        public void FinishPlatformConfiguration(string platformName)
        {
            var platforms = (Platforms)MeasurementSignalList.Instance.Acquisition.Platforms;
            var platform = platforms.OfType<Platform>().FirstOrDefault(p => p.Name == platformName);

            // While the experiment closes, none of the restore steps in this block run; only the
            // calculated variables part below (when not loading) and the completion event do.
            if (!ExperimentClosing)
            {
                EnableHardwarePollingRasters(platformName);
                DeserializeAdditionalRasters(platform);
                DeserializeRasterContainerProperties(platform);
                IEnumerable<string> additionalPlatformNames = GetSignalPlatforms(platformName);
                // tmpStorage is null when no snapshot exists (experiment loading or closing, or
                // the parameterless start); then only the current member names are used.
                var originalPlatformNames = tmpStorage?.FindValue(SerializationTreeSection.OriginalPlatforms) as IEnumerable<string>;
                if (originalPlatformNames != null)
                {
                    // Distinct keeps the first occurrence, so current names come first. A name
                    // found in both lists is processed once, meaning DeserializeSignals and
                    // DeserializeRecorderSignals run once per name.
                    additionalPlatformNames = additionalPlatformNames.Concat(originalPlatformNames).Distinct();
                }
                foreach (var p in additionalPlatformNames)
                {
                    // Each name is matched against the Platform key of the stored signal and
                    // recorder variable sections, so every member platform of an MpPlatform gets
                    // its own entries restored.
                    DeserializeSignals(p);
                    DeserializeRecorderSignals(p);
                }
                // Called once after the loop rather than once per platform name, after all of this
                // platform's signals have been recreated.
                MeasurementSignalList.Instance.SignalManager.UpdateCalculatedVariables();
                // Displayed rasters are restored only after the additional rasters exist, since
                // DeserializeDisplayedRasters drops stored names it cannot find in Rasters. False
                // means no DisplayedRasters section was stored, which CreateRasterContainerSection
                // does when the displayed list equalled the full raster list. The container then
                // fills its own list through AutoFillDisplayedRasters.
                if (!DeserializeDisplayedRasters(platform))
                {
                    platform.AutoFillDisplayedRasters();
                }


                // Data loggers come last; for its own container, each logger repeats the raster,
                // signal, property and displayed raster steps.
                DeserializeDataLoggers(platformName);
            }

            // The calculated variables platform is restored on reconfiguration and on closing, not
            // during experiment loading. Its entries are read from the same tree GetMainSection
            // selects.
            if (!ExperimentLoading)
            {
                DeserializeSignals(platforms.CalculatedVariablesPlatform.Name);
                DeserializeRecorderSignals(platforms.CalculatedVariablesPlatform.Name);
            }
            // The event is raised on every call, including while closing, and before the snapshot
            // is dropped.
            MeasurementSignalList.Instance.Acquisition.RaiseConfigurationFinished(platform);
            // Clears tmpStorage and ConfiguringPlatform. Outside ExperimentLoading, any
            // deserialization after this point finds no sections.
            FinishPlatformConfiguration();
        }

        /// <summary>
        /// Handles only the displayed rasters of the calculated variables platform, and only when
        /// the experiment is not closing. Its signals and recorder signals are restored inside
        /// FinishPlatformConfiguration(string) when no experiment is loading.
        /// </summary>
        public void FinishCalculatedPlatformConfiguration()
        {
            if (!ExperimentClosing)
            {
                var platform = ((Platforms)MeasurementSignalList.Instance.Acquisition.Platforms).CalculatedVariablesPlatform;

                if (!DeserializeDisplayedRasters(platform))
                {
                    platform.AutoFillDisplayedRasters();
                }
            }
        }


        /// <summary>
        /// Has to be called after the platform has been loaded.
        /// </summary>
        public void FinishPlatformConfiguration()
        {
            // Must run after every platform load, including one started with the parameterless
            // overload, so that a later reconfiguration or Deserialize call does not read a stale
            // snapshot.
            tmpStorage = null;
            ConfiguringPlatform = false;
        }
        #endregion

        #region Section Tree Methods

        /// <summary>
        /// Creates the section tree needed for loading of one or more platforms.
        /// </summary>
        protected void CreateTemporaryTree()
        {
            // Builds only the sections the platform reload reads back: signal list, platforms
            // (with rasters, triggers and data loggers), recorders, and both trigger lists.
            // Acquisition settings and sort keys are left out, so DeserializeAcquisition finds
            // nothing in this tree, and DeserializeSortedColumn leaves SortedColumn at -1.
            tmpStorage = new SectionTreeStorage("MeasurementConfigurationTMP");
            CreateSignalListSection(tmpStorage);
            CreatePlatformsSection(tmpStorage);
            CreateRecordersSection(tmpStorage);
            CreateDurationTriggersSection(tmpStorage);
            CreateSampleCountTriggersSection(tmpStorage);
        }

        /// <summary>
        /// Creates the section tree, that will be written to the experiment file
        /// on serialization.
        /// </summary>
        public void CreateSectionsTree()
        {
            // Rebuilt from scratch on each save, replacing any tree read from the file, so the
            // written sections reflect only the live objects at this moment. Readers look sections
            // up by name, so the order of the calls below is only the write order.
            expStorage = new SectionTreeStorage();
            CreateSignalListSection(expStorage);
            CreatePlatformsSection(expStorage);
            CreateDurationTriggersSection(expStorage);
            CreateSampleCountTriggersSection(expStorage);
            CreateAcquisitionSection(expStorage);
            CreateRecordersSection(expStorage);
            // Stores the key counter as a root value so that DeserializeNextUniqueKey can restore
            // UniqueKeyProvider.NextKey when the experiment is loaded.
            expStorage["NextUniqueKey"] = UniqueKeyProvider.NextKey;
            // The sort settings of the signal list are stored as root keys, not in a section;
            // DeserializeSortedColumn reads them back.
            expStorage["SortedColumn"] = MeasurementSignalList.Instance.Acquisition.SortedColumn;
            expStorage["SortAscending"] = MeasurementSignalList.Instance.Acquisition.SortAscending;
        }

        /// <summary>
        /// Used instead of CreateSectionsTree when the ProductModeHelper check in Serialize is
        /// false; there the tree read from the file is written back unchanged apart from this
        /// patch. Each recorder's section is found by the SectionTreeStorageId that
        /// DeserializeRecorders assigned. A recorder with no matching section is skipped and gets
        /// no entry.
        /// </summary>
        protected void ModifySectionTree()
        {
            // The section tree is always created before the saving begins. This means that the automatic naming start index of a recorder might
            // have increased. We need to serialize this information.
            foreach (var r in MeasurementSignalList.Instance.Recorders)
            {
                SectionTreeStorage recSec = expStorage.FindSection(r.SectionTreeStorageId);
                if (recSec != null)
                {
                    SectionTreeStorage recStorageSection = recSec.FindSection(SerializationTreeSection.StorageInformation);
                    // Only the start index is refreshed; every other storage field stays as it was
                    // read from the file.
                    recStorageSection[SerializationTreeSection.Key.AutomaticNamingStartIndex] = r.StorageInformation.AutomaticNamingStartIndex;
                }
            }
        }

        /// <summary>
        /// Serializes the measurement hardware tree to the specified <see
        /// cref="IDSSerialize"/> stream.
        /// </summary>
        /// <param name="stream">
        /// The <see cref="IDSSerialize"/> stream to write to.
        /// </param>

        public void Serialize(IDSSerialize stream)
        {
            // stopwatch for performance analysis

            ExacticksAccess.StartTimer("MeasurementConfiguration.Serialize");
            // Both branches leave expStorage holding the tree to write. When the check is true,
            // the tree is rebuilt from live objects. Otherwise an existing tree from
            // DeserializeToMemory is kept and only patched, and if there is none, a new tree with
            // just the recorders section is created before patching.
            if (ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive())
            {
                // In Full Mode or in Bus Navigator we have to serialize the measurement instrument tree.
                CreateSectionsTree();
            }
            else
            {
                // In ControlDesk Runtime Edition the Measurement Configuration is not available.
                // Only stored recorders are written to the experiment file. These are modified at first.
                if (expStorage == null)
                {
                    // A new experiment has no stored tree yet: its recorders are stored.
                    expStorage = new SectionTreeStorage();
                    // Only non-temporary recorders are written here, each with its current start
                    // index already included.
                    CreateRecordersSection(expStorage);
                }
                ModifySectionTree();
            }
            // Serialize the section tree.
            expStorage.Serialize(stream);
            // stop the performance counter
            ExacticksAccess.StopTimer("MeasurementConfiguration.Serialize");
        }

        /// <summary>
        /// Serializes the signal list to the specified section tree.
        /// </summary>
        protected void CreateSignalListSection(SectionTreeStorage storage)
        {
            var signalList = new SectionTreeStorage(SerializationTreeSection.SignalList);
            storage.AddSubSection(signalList);
            // Ordered by platform name, then display name, so the written list does not depend on
            // the order of SignalOrigins. Each origin becomes one Variable section, with one
            // Signal subsection per raster the variable has signals in.
            foreach (ISignalOriginInternal origin in MeasurementSignalList.Instance.SignalManager.SignalOrigins.OrderBy(orig => orig.Platform.Name).ThenBy(orig => orig.DisplayName))
            {
                var signalSection = new SectionTreeStorage(SerializationTreeSection.Variable);
                signalList.AddSubSection(signalSection);
                signalSection[SerializationTreeSection.Key.Name] = origin.DisplayName;
                // The Platform key holds the raster container's name, not origin.Platform.Name, so
                // when the container is a data logger its name is stored. DeserializeSignals and
                // DeserializeDataLoggers match on this value.
                signalSection[SerializationTreeSection.Key.Platform] = origin.RasterContainer.Name;
                // Active is stored as a bool; DeserializeSignals reads it back through
                // Convert.ToInt32, which maps true to 1 and then to true.
                signalSection[SerializationTreeSection.Key.Active] = origin.Active;
                foreach (var s in origin.Signals)
                {
                    var sigSection = new SectionTreeStorage("Signal");
                    signalSection.AddSubSection(sigSection);
                    sigSection[SerializationTreeSection.Key.Raster] = s.Raster.Name;
                }
            }
        }

        /// <summary>
        /// Creates a section that stores all information of a <see cref="RasterContainer"/> that
        /// is needed for the serialization. This method is used by <see
        /// cref="CreatePlatformsSection"/>.
        /// </summary>
        private SectionTreeStorage CreateRasterContainerSection(RasterContainer rc, string secName)
        {
            // Used for platforms and data loggers alike, with only secName differing. This lets
            // DeserializeRasterContainerProperties and the raster readers work on either kind of
            // section through GetRasterContainerSection.
            var secRasterContainer = new SectionTreeStorage(secName);
            secRasterContainer[SerializationTreeSection.Key.Name] = rc.Name;
            // Flags are written as the integers 0 or 1 through Convert.ToInt32 and read back with
            // ToBoolean.
            secRasterContainer[SerializationTreeSection.Key.FilteredRastersView] = Convert.ToInt32(rc.FilteredRastersView);
            secRasterContainer[SerializationTreeSection.Key.UseDefaultRasterForParameters] = Convert.ToInt32(rc.UseDefaultRasterForParameters);
            // Without a default raster, the key is omitted. On load, Convert.ToString then yields
            // an empty string that matches no raster, and EnsureDefaultRaster takes over.
            if (rc.DefaultRaster != null)
            {
                secRasterContainer[SerializationTreeSection.Key.DefaultRaster] = rc.DefaultRaster.Name;
            }
            var secRasters = new SectionTreeStorage(SerializationTreeSection.Rasters);
            secRasterContainer.AddSubSection(secRasters);
            // Every triggered raster gets an entry, and the section name marks additional rasters
            // (Additional) apart from the rest (PlatformTriggered). DeserializeAdditionalRasters
            // recreates only the Additional ones, while DeserializeTriggeredRaster matches either
            // kind by name.
            foreach (var r in rc.Rasters.OfType<ITriggeredRaster>())
            {
                var secRaster = new SectionTreeStorage(r is IAdditionalRaster ? SerializationTreeSection.Additional : SerializationTreeSection.PlatformTriggered);
                secRasters.AddSubSection(secRaster);
                secRaster[SerializationTreeSection.Key.Name] = r.Name;
                secRaster[SerializationTreeSection.Key.AutoRepeatEnabled] = Convert.ToInt32(r.AutoRepeatEnabled);
                secRaster[SerializationTreeSection.Key.AutoRepeatBehavior] = Convert.ToInt32(r.AutoRepeatBehavior);
                secRaster[SerializationTreeSection.Key.MultiCaptureHistoryEnabled] = Convert.ToInt32(r.MultiCaptureHistoryEnabled);
                // Some keys are optional: the downsampling factor only for rasters that support
                // it, triggers only when they carry a unique key, and the original raster only for
                // additional rasters. Readers must cope with any of them being absent.
                if (r is IRasterDownsampling dsRaster)
                {
                    secRaster[SerializationTreeSection.Key.DownsamplingFactor] = dsRaster.DownsamplingFactor;
                }
                if (r.StartTrigger is IUniqueKey uKey)
                {
                    // Triggers are referenced by unique key, not by name.
                    // DeserializeRasterTriggers resolves the key, or creates a placeholder trigger
                    // carrying it.
                    secRaster[SerializationTreeSection.Key.StartTrigger] = uKey.Key;
                }
                if (r.StopTrigger is IUniqueKey uStopKey)
                {
                    secRaster[SerializationTreeSection.Key.StopTrigger] = uStopKey.Key;
                }
                if (r is IAdditionalRaster addRast)
                {
                    // Name of the raster this additional raster was derived from. On load, that
                    // raster must exist in the container, or the additional raster is not
                    // recreated.
                    secRaster[SerializationTreeSection.Key.OriginalRaster] = addRast.OriginalRaster.Name;
                }
            }
            // Materialized once, because the array is filtered twice below.
            var rastInt = rc.Rasters.OfType<IRasterInternal>().ToArray();

            // Hardware polling rasters are saved by name only. EnableHardwarePollingRasters
            // inserts them again before the other raster settings of the platform are restored.
            var secHardwarePolling = new SectionTreeStorage(SerializationTreeSection.EnabledHardwarePollingRasters);
            secRasterContainer.AddSubSection(secHardwarePolling);
            foreach (var r in rastInt.Where(r => r.Type == RasterTypes.HardwarePolling))
            {
                var secRaster = new SectionTreeStorage(SerializationTreeSection.HardwarePollingRaster);
                secHardwarePolling.AddSubSection(secRaster);
                secRaster[SerializationTreeSection.Key.Name] = r.Name;
            }

            // Rate transitions with user defined minimum sampling period.
            foreach (var r in rastInt.Where(r => r.AllowEditingMinimumSamplingPeriod))
            {
                // These entries share the Rasters section with the triggered raster entries above
                // but use the section name Raster, which DeserializeRaster filters on. A raster
                // that is both triggered and editable therefore appears twice, once under each
                // section name.
                var secRaster = new SectionTreeStorage(SerializationTreeSection.Raster);
                secRasters.AddSubSection(secRaster);
                secRaster[SerializationTreeSection.Key.Name] = r.Name;
                secRaster[SerializationTreeSection.Key.MinimumSamplingPeriod] = r.MinimumSamplingPeriod;
            }

            // set the displayed rasters
            if (!rc.DisplayedRasters.SequenceEqual(rc.Rasters))
            {
                // Written only when the displayed list differs from the full raster list in
                // content or order. For Rasters [a, b, c], displaying [a, b, c] writes nothing,
                // while displaying [a, c] or [c, b, a] writes those names in that order. A missing
                // section makes the loaders call AutoFillDisplayedRasters.
                var secDisplayRasters = new SectionTreeStorage(SerializationTreeSection.DisplayedRasters);
                secRasterContainer.AddSubSection(secDisplayRasters);
                foreach (var r in rc.DisplayedRasters)
                {
                    var secRaster = new SectionTreeStorage(SerializationTreeSection.Raster);
                    secDisplayRasters.AddSubSection(secRaster);
                    secRaster[SerializationTreeSection.Key.Name] = r.Name;
                }
            }
            return secRasterContainer;
        }
        /// <summary>
        /// Records, for each member data logger of an MpDataLogger, its platform and its name.
        /// DeserializeDataLoggers turns these Member sections into a dictionary keyed by platform
        /// name, so each platform may appear only once.
        /// </summary>
        private void AddSubDataLoggerMappings(SectionTreeStorage secDataLogger, MpDataLogger dataLogger)
        {
            var mpSection = new SectionTreeStorage("MultiPlatform");
            secDataLogger.AddSubSection(mpSection);
            foreach (var dl in dataLogger.DataLoggers)
            {
                var member = new SectionTreeStorage("Member");
                mpSection.AddSubSection(member);
                member[SerializationTreeSection.Key.PlatformName] = dl.Platform.Name;
                member[SerializationTreeSection.Key.DataLoggerName] = dl.Name;
            }
        }
        
        /// <summary>
        /// Serializes all platforms to the given section tree.
        /// </summary>
        private void CreatePlatformsSection(SectionTreeStorage storage)
        {
            // Only live objects of type Platform are written. Each gets its raster container data,
            // a PlatformTriggers section (possibly empty), and a DataLoggers section when it has
            // any data loggers.
            var secPlatforms = new SectionTreeStorage(SerializationTreeSection.Platforms);
            storage.AddSubSection(secPlatforms);

            foreach (Platform platform in MeasurementSignalList.Instance.Acquisition.Platforms.OfType<Platform>())
            {
                SectionTreeStorage secPlatform = CreateRasterContainerSection(platform, "Platform");
                secPlatforms.AddSubSection(secPlatform);

                var secPlatformTriggers = new SectionTreeStorage(SerializationTreeSection.PlatformTriggers);
                secPlatform.AddSubSection(secPlatformTriggers);
                // Key, settings and variable mappings are written so that
                // DeserializePlatformTriggers can rebuild the trigger under the same key, which
                // raster entries reference as StartTrigger.
                foreach (PlatformTrigger trigger in platform.Triggers.OfType<PlatformTrigger>().Where(IsChangedOrUsed))
                {
                    var secTrigger = new SectionTreeStorage(SerializationTreeSection.PlatformTrigger);
                    secPlatformTriggers.AddSubSection(secTrigger);
                    secTrigger[SerializationTreeSection.Key.UniqueKey] = trigger.Key;
                    secTrigger[SerializationTreeSection.Key.Name] = trigger.Name;
                    secTrigger[SerializationTreeSection.Key.Condition] = trigger.Condition;
                    secTrigger[SerializationTreeSection.Key.Delay] = trigger.Delay;
                    secTrigger[SerializationTreeSection.Key.Enabled] = trigger.Enabled;
                    secTrigger[SerializationTreeSection.Key.Timeout] = trigger.Timeout;
                    secTrigger[SerializationTreeSection.Key.TimeoutEnabled] = trigger.TimeoutEnabled;
                    var secVarMappings = new SectionTreeStorage(SerializationTreeSection.VariableMappings);
                    secTrigger.AddSubSection(secVarMappings);
                    var platformName = trigger.VariableMappings.PlatformName;
                    // The mapping platform name is stored once on the VariableMappings section and
                    // reused for every mapping when reading.
                    secVarMappings[SerializationTreeSection.Key.Platform] = platformName;
                    foreach (var m in trigger.VariableMappings)
                    {
                        var secVarMapping = new SectionTreeStorage(SerializationTreeSection.VariableMapping);
                        secVarMappings.AddSubSection(secVarMapping);
                        secVarMapping[SerializationTreeSection.Key.Symbol] = m.SymbolName;
                        secVarMapping[SerializationTreeSection.Key.Signal] = m.UniqueName;
                    }
                }

                // The DataLoggers section is created whenever any data logger exists, but loggers
                // with IsUnknown set are skipped, so the section may end up empty.
                if (platform.DataLoggers.Any())
                {
                    var secDataLoggers = new SectionTreeStorage(SerializationTreeSection.DataLoggers);
                    secPlatform.AddSubSection(secDataLoggers);
                    foreach (var dl in platform.DataLoggers.Where(dl => !dl.IsUnknown).Cast<DataLogger>())
                    {
                        // Data loggers use the same raster container layout as platforms, so
                        // GetRasterContainerSection can return a section of either kind.
                        SectionTreeStorage secDataLogger = CreateRasterContainerSection(dl, SerializationTreeSection.DataLogger);
                        secDataLoggers.AddSubSection(secDataLogger);
                        secDataLogger[SerializationTreeSection.Key.DisplayName] = dl.DisplayName;
                        // On load, UniqueIdentifier is applied only when the stored text is
                        // non-empty.
                        secDataLogger[SerializationTreeSection.Key.UniqueIdentifier] = dl.UniqueIdentifier;
                        if (dl is MpDataLogger mpDataLogger)
                        {
                            AddSubDataLoggerMappings(secDataLogger, mpDataLogger);
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Serializes all duration triggers to the given section tree.
        /// </summary>
        protected void CreateDurationTriggersSection(SectionTreeStorage storage)
        {
            // Only duration triggers that pass IsChangedOrUsed are written, so an unchanged
            // default trigger with no clients has no entry in the tree.
            var secTriggers = new SectionTreeStorage(SerializationTreeSection.DurationTriggers);
            storage.AddSubSection(secTriggers);
            foreach (DurationTrigger trigger in MeasurementSignalList.Instance.DurationTriggers.OfType<DurationTrigger>().Where(IsChangedOrUsed))
            {
                var secTrigger = new SectionTreeStorage(SerializationTreeSection.DurationTrigger);
                secTriggers.AddSubSection(secTrigger);
                secTrigger[SerializationTreeSection.Key.UniqueKey] = trigger.Key;
                secTrigger[SerializationTreeSection.Key.Name] = trigger.Name;
                secTrigger[SerializationTreeSection.Key.Delay] = trigger.Delay;
                secTrigger[SerializationTreeSection.Key.Duration] = trigger.Duration;
                secTrigger[SerializationTreeSection.Key.Enabled] = trigger.Enabled;
            }
        }

        /// <summary>
        /// Serializes all sample count triggers to the given section tree.
        /// </summary>
        protected void CreateSampleCountTriggersSection(SectionTreeStorage storage)
        {
            // Same layout as the duration triggers, with SampleCount in place of Duration.
            // DeserializeSampleCountTriggers reads each child section whatever its section name.
            var secTriggers = new SectionTreeStorage(SerializationTreeSection.SampleCountTriggers);
            storage.AddSubSection(secTriggers);
            foreach (SampleCountTrigger trigger in MeasurementSignalList.Instance.SampleCountTriggers.OfType<SampleCountTrigger>().Where(IsChangedOrUsed))
            {
                var secTrigger = new SectionTreeStorage(SerializationTreeSection.DurationTrigger);
                secTriggers.AddSubSection(secTrigger);
                secTrigger[SerializationTreeSection.Key.UniqueKey] = trigger.Key;
                secTrigger[SerializationTreeSection.Key.Name] = trigger.Name;
                secTrigger[SerializationTreeSection.Key.Delay] = trigger.Delay;
                secTrigger[SerializationTreeSection.Key.SampleCount] = trigger.SampleCount;
                secTrigger[SerializationTreeSection.Key.Enabled] = trigger.Enabled;
            }
        }

        /// <summary>
        /// Creates a section that stores the <see cref="Acquisition"/> properties.
        /// </summary>
        protected void CreateAcquisitionSection(SectionTreeStorage storage)
        {
            // Written only by CreateSectionsTree; the temporary tree has no acquisition section.
            var acq = MeasurementSignalList.Instance.Acquisition;
            //create the acquisition section
            var secAcquisition = new SectionTreeStorage(SerializationTreeSection.Acquisition);
            storage.AddSubSection(secAcquisition);
            secAcquisition[SerializationTreeSection.Key.MeasurementBufferSize] = acq.MeasurementBufferSize;
            secAcquisition[SerializationTreeSection.Key.BufferOverflowWarningEnabled] = acq.BufferOverflowWarningEnabled;
            secAcquisition[SerializationTreeSection.Key.BufferOverflowWarningTime] = acq.BufferOverflowWarningTime;
            // The three storage sections share one layout, written by
            // CreateStorageInformationSection and read back under the same names by
            // DeserializeStorageInformation.
            CreateStorageInformationSection(secAcquisition, SerializationTreeSection.SaveMeasurementBuffer, acq.BufferRecorder.StorageInformation);
            CreateStorageInformationSection(secAcquisition, SerializationTreeSection.SaveDisplayedData, acq.SaveDisplayedDataSettings);
            CreateStorageInformationSection(secAcquisition, SerializationTreeSection.SaveFlightRecorderData, acq.SaveFlightRecorderDataSettings);
        }

        /// <summary>
        /// Serializes the non-temporary recorders to the section tree.
        /// </summary>
        protected void CreateRecordersSection(SectionTreeStorage storage)
        {
            var secRecorders = new SectionTreeStorage(SerializationTreeSection.Recorders);
            storage.AddSubSection(secRecorders);
            // Recorders with IsTemporary set are never written, so DeserializeRecorders never
            // restores them.
            foreach (Recorder rec in MeasurementSignalList.Instance.Recorders.Where<Recorder>(rec => !rec.IsTemporary))
            {
                var secRecorder = new SectionTreeStorage(SerializationTreeSection.Recorder);
                secRecorders.AddSubSection(secRecorder);
                CreateRecorderSection(rec, secRecorder);
            }
        }

        /// <summary>
        /// Creates the serialization section for a recorder.
        /// </summary>
        /// <param name="recorder">The recorder.</param>
        /// <param name="secRecorder">The section, which contains the data of the recorder.</param>
        public void CreateRecorderSection(Recorder recorder, SectionTreeStorage secRecorder)
        {
            // Fills a section supplied by the caller. Reading looks keys and subsections up by
            // name, so their order here is not significant.
            secRecorder[SerializationTreeSection.Key.Name] = recorder.Name;
            // The unique key is read through the IUniqueKey interface; DeserializeRecorders passes
            // it to CreateRecorder together with the name.
            secRecorder[SerializationTreeSection.Key.UniqueKey] = ((IUniqueKey)recorder).Key;

            secRecorder[SerializationTreeSection.Key.AutomaticSignalConfigurationEnabled] = recorder.AutomaticSignalConfigurationEnabled;
            secRecorder[SerializationTreeSection.Key.WriteToFileEnabled] = recorder.WriteToFileEnabled;
            secRecorder[SerializationTreeSection.Key.MeasurementTimestampsEnabled] = recorder.MeasurementTimestampsEnabled;
            secRecorder[SerializationTreeSection.Key.StartAudioSignalEnabled] = recorder.StartAudioSignalEnabled;
            secRecorder[SerializationTreeSection.Key.StopAudioSignalEnabled] = recorder.StopAudioSignalEnabled;
            secRecorder[SerializationTreeSection.Key.Active] = recorder.IsActive;
            // Start and stop conditions store the selected trigger rule as text; no trigger object
            // is written here.
            var secStart = new SectionTreeStorage(SerializationTreeSection.StartCondition);
            secRecorder.AddSubSection(secStart);
            secStart[SerializationTreeSection.Key.Enabled] = recorder.StartCondition.Enabled;
            secStart[SerializationTreeSection.Key.RecordingCycleCount] = recorder.StartCondition.RecordingCycleCount;
            secStart[SerializationTreeSection.Key.SelectedTriggerRule] = recorder.StartCondition.SelectedTriggerRule;
            secStart[SerializationTreeSection.Key.TriggerDelay] = recorder.StartCondition.TriggerDelay;

            var secStop = new SectionTreeStorage(SerializationTreeSection.StopCondition);
            secRecorder.AddSubSection(secStop);
            secStop[SerializationTreeSection.Key.RecordingStopWarningEnabled] = recorder.StopCondition.RecordingStopWarningEnabled;
            secStop[SerializationTreeSection.Key.RecordingStopWarningTime] = recorder.StopCondition.RecordingStopWarningTime;
            secStop[SerializationTreeSection.Key.SelectedTriggerRule] = recorder.StopCondition.SelectedTriggerRule;
            secStop[SerializationTreeSection.Key.Type] = recorder.StopCondition.Type;
            secStop[SerializationTreeSection.Key.TimeLimit] = recorder.StopCondition.TimeLimit;
            secStop[SerializationTreeSection.Key.TriggerDelay] = recorder.StopCondition.TriggerDelay;
            // Storage settings of the recorder. When the tree is kept rather than rebuilt,
            // ModifySectionTree updates AutomaticNamingStartIndex in this section before saving.
            CreateStorageInformationSection(secRecorder, SerializationTreeSection.StorageInformation, recorder.StorageInformation);

            var secSigList = new SectionTreeStorage(SerializationTreeSection.SignalList);
            secRecorder.AddSubSection(secSigList);
            // Signal infos are grouped by platform name, display name, variable name and Recorded
            // flag, so each variable is written once, with one Signal subsection per raster. For
            // example, infos (P, v, r1, true) and (P, v, r2, true) give one Variable section with
            // two signals, while (P, v, r3, false) forms a second Variable section. Groups are
            // ordered by platform and variable name.
            foreach (var sigGrp in recorder.GetSignalInfos().GroupBy(info => new { info.PlatformName, info.PlatformDisplayName, info.VariableName, info.Recorded }).OrderBy(v => v.Key.PlatformName).ThenBy(v => v.Key.VariableName))
            {
                var secVar = new SectionTreeStorage(SerializationTreeSection.Variable);
                secSigList.AddSubSection(secVar);
                secVar[SerializationTreeSection.Key.Name] = sigGrp.Key.VariableName;
                secVar[SerializationTreeSection.Key.Platform] = sigGrp.Key.PlatformName;
                secVar[SerializationTreeSection.Key.PlatformDisplayName] = sigGrp.Key.PlatformDisplayName;
                // Recorded is stored per group; on load, FillValue defaults it to true when the
                // key is missing.
                secVar[SerializationTreeSection.Key.Recorded] = sigGrp.Key.Recorded;
                foreach (var info in sigGrp)
                {
                    var secSignal = new SectionTreeStorage("Signal");
                    secVar.AddSubSection(secSignal);
                    secSignal[SerializationTreeSection.Key.Raster] = info.RasterName;
                }

            }
        }

        /// <summary>
        /// Writes every field of IRecorderStorageInformation under fixed keys. It adds
        /// MeasurementTimestampsEnabled when the object also implements
        /// IRecorderStorageInformationExtended. DeserializeStorageInformation reads the same keys.
        /// </summary>
        private void CreateStorageInformationSection(SectionTreeStorage secParent, string sectionName, IRecorderStorageInformation storage)
        {
            var secAcqStor = new SectionTreeStorage(sectionName);
            secParent.AddSubSection(secAcqStor);
            secAcqStor[SerializationTreeSection.Key.AddToExperimentEnabled] = storage.AddToExperimentEnabled;
            secAcqStor[SerializationTreeSection.Key.AutomaticSaveDialogEnabled] = storage.AutomaticSaveDialogEnabled;
            secAcqStor[SerializationTreeSection.Key.AutomaticExportEnabled] = storage.AutomaticExportEnabled;
            secAcqStor[SerializationTreeSection.Key.AutomaticExportFileNamePrefix] = storage.AutomaticExportFileNamePrefix;
            secAcqStor[SerializationTreeSection.Key.AutomaticExportFileType] = storage.AutomaticExportFileType;
            secAcqStor[SerializationTreeSection.Key.AutomaticExportFolder] = storage.AutomaticExportFolder;
            secAcqStor[SerializationTreeSection.Key.AutomaticNamingEnabled] = storage.AutomaticNamingEnabled;
            secAcqStor[SerializationTreeSection.Key.AutomaticNamingMinimunDigits] = storage.AutomaticNamingMinimunDigits;
            secAcqStor[SerializationTreeSection.Key.AutomaticNamingStartIndex] = storage.AutomaticNamingStartIndex;
            secAcqStor[SerializationTreeSection.Key.Description] = storage.Description;
            secAcqStor[SerializationTreeSection.Key.FileNamePrefix] = storage.FileNamePrefix;
            secAcqStor[SerializationTreeSection.Key.OpenInMeasurementDataPoolEnabled] = storage.OpenInMeasurementDataPoolEnabled;
            secAcqStor[SerializationTreeSection.Key.RecordingFileType] = storage.RecordingFileType;
            if (storage is IRecorderStorageInformationExtended ext)
            {
                secAcqStor[SerializationTreeSection.Key.MeasurementTimestampsEnabled] = ext.MeasurementTimestampsEnabled;
            }
        }        

        #endregion

        #region Deserialization Methods

        /// <summary>
        /// Sets the <see cref="UniqueKeyProvider"/> to avoid unwanted behavior if an existing unique id is used.
        /// </summary>
        public void DeserializeNextUniqueKey()
        {
            // Makes the same tree choice as GetMainSection but reads the root directly. The
            // temporary tree never holds this key, so outside experiment loading the counter is
            // left unchanged.
            SectionTreeStorage secProp = ExperimentLoading ? expStorage : tmpStorage;
            if (secProp[SerializationTreeSection.Key.NextUniqueKey] != null)
            {
                // Convert.ToUInt64 accepts the stored number or its text form; text that is not an
                // unsigned integer throws.
                UniqueKeyProvider.NextKey = Convert.ToUInt64(secProp[SerializationTreeSection.Key.NextUniqueKey]);
            }
        }

        /// <summary>
        /// Sets the variable list sorted column.
        /// </summary>
        public void DeserializeSortedColumn()
        {
            // With the temporary tree, which never holds these keys, the column ends at -1 and the
            // sort direction is left untouched.
            SectionTreeStorage secProp = ExperimentLoading ? expStorage : tmpStorage;
            var acq = MeasurementSignalList.Instance.Acquisition;
            {
                //Reset in case we wont find it
                acq.SortedColumn = -1;
                FillProp<int>(secProp, SerializationTreeSection.Key.SortedColumn, col => { acq.SortedColumn = col; }, Convert.ToInt32);
            }

            FillProp<bool>(secProp, SerializationTreeSection.Key.SortAscending, b => { acq.SortAscending = b; }, ToBoolean);
        }

        /// <summary>
        /// Try to deserialize the active signals for a specific platform
        /// </summary>
        public void DeserializeSignals(string platform)
        {
            // Reads from whichever tree GetMainSection selects. A missing SignalList section means
            // no signals are created by this call.
            var secSignalList = GetMainSection(SerializationTreeSection.SignalList);
            if (secSignalList != null)
            {
                List<SignalInfo> listInfos = new List<SignalInfo>();

                // Matches the Platform key written by CreateSignalListSection, which holds the
                // raster container name, so passing a data logger name restores that logger's
                // signals.
                Func<SectionTreeStorage, bool> condition = sec => Convert.ToString(sec[SerializationTreeSection.Key.Platform]) == platform;

                foreach (var origSec in secSignalList.SubSections.Where(condition))
                {
                    var name = Convert.ToString(origSec[SerializationTreeSection.Key.Name]);
                    var active = Convert.ToBoolean(Convert.ToInt32(origSec[SerializationTreeSection.Key.Active]));
                    // Each Signal subsection becomes one SignalInfo sharing the variable's name
                    // and Active flag, so a variable stored for rasters r1 and r2 yields two
                    // infos. A variable section without Signal subsections adds nothing.
                    foreach (var variableSec in origSec.SubSections)
                    {
                        var info = new SignalInfo();
                        info.PlatformName = platform;
                        info.VariableName = name;
                        info.Active = active;
                        info.RasterName = Convert.ToString(variableSec[SerializationTreeSection.Key.Raster]);
                        listInfos.Add(info);
                    }
                }
                // All signals for the name are passed in one CreateSignals call, even when the
                // list is empty.
                MeasurementSignalList.Instance.SignalManager.CreateSignals(listInfos);
            }
        }
        /// <summary>
        /// Try to deserialize the recoder signals for a specific platform
        /// </summary>
        public void DeserializeRecorderSignals(string platform)
        {
            // Restores the recorded signals of one platform for every stored recorder. Recorder
            // properties come from DeserializeRecorders, so those recorders must already exist.
            var recordersSection = GetMainSection(SerializationTreeSection.Recorders);
            if (recordersSection != null)
            {
                foreach (var recSec in recordersSection.SubSections)
                {
                    var recName = Convert.ToString(recSec[SerializationTreeSection.Key.Name]);
                    // Recorders are matched by name, and First needs a match: the live recorder
                    // must have been created from the same tree before this runs.
                    Recorder recorder = MeasurementSignalList.Instance.Recorders.First<Recorder>(rec => rec.Name == recName);
                    var signalList = recSec.FindSection(SerializationTreeSection.SignalList);
                    if (signalList != null)
                    {
                        // Matches the Platform key of each recorder Variable section, which
                        // CreateRecorderSection fills with the signal info's PlatformName.
                        Func<SectionTreeStorage, bool> condition = sec => Convert.ToString(sec[SerializationTreeSection.Key.Platform]) == platform;
                        DeserializeRecorderSignals(recorder, signalList.SubSections.Where(condition));
                    }
                }
            }
        }

        public IMessage DeserializeRecorderSignals(Recorder recorder, IEnumerable<SectionTreeStorage> secsVariables)
        {
            // Returns null when every signal was added; otherwise it returns the parent message
            // under which each failed signal was reported. If any signal had to be obtained
            // through GetSignal rather than found, the measurement restart request is issued once
            // at the end.
            var platformNameProvider = ServiceAccess.GetService<IPlatformNameProvider>();
            IMessage messageContainer = null;
            bool atLeastOneSignalRecreated = false;
            foreach (var secVar in secsVariables)
            {
                var variableName = Convert.ToString(secVar[SerializationTreeSection.Key.Name]);
                var platformName = Convert.ToString(secVar[SerializationTreeSection.Key.Platform]);
                var platformDisplayName = Convert.ToString(secVar[SerializationTreeSection.Key.PlatformDisplayName]);

                // A section with a Platform value but no PlatformDisplayName is read as if the
                // stored value were the display name. For example, Platform "X" with no display
                // name becomes display name "X" and an empty platform name. The check below then
                // passes "X" to GetPlatformID when no display name is found for the empty name.
                if (string.IsNullOrEmpty(platformDisplayName) && !string.IsNullOrEmpty(platformName))
                {
                    // back compatibility with old experiment files
                    platformDisplayName = platformName;
                    platformName = string.Empty;
                }

                bool recorded = true;
                // Starts as true so that a section without the Recorded key counts as recorded.
                FillValue(secVar, SerializationTreeSection.Key.Recorded, ref recorded, ToBoolean);

                var platform = (Platforms)MeasurementSignalList.Instance.Acquisition.Platforms;
                // Names of the calculated variables platform are used as stored. For other
                // platforms, a name for which the provider returns no display name is replaced by
                // the platform ID that matches the display name.
                if (platformName != platform.CalculatedVariablesPlatform.Name)
                {
                    if (string.IsNullOrEmpty(platformNameProvider.GetPlatformDisplayName(platformName)))
                    {
                        // back compatibility with experiment files that do not have varirbales serialized by ID
                        // A Platform or Data logger does not have an ID in such an experiment.
                        platformName = platformNameProvider.GetPlatformID(platformDisplayName);
                    }
                }

                foreach (var secSignal in secVar.SubSections)
                {
                    var rasterName = Convert.ToString(secSignal[SerializationTreeSection.Key.Raster]);
                    ISignal signal;
                    // An active recorder receives live signal objects. An inactive one only keeps
                    // SignalInfo records, built below, and no signal is looked up for it.
                    if (recorder.IsActive)
                    {
                        try
                        {
                            // FindSignal looks for an existing signal. When it returns null,
                            // GetSignal is called instead and the restart flag is set.
                            signal = MeasurementSignalList.Instance.FindSignal(platformName, rasterName, variableName);
                            if (signal == null)
                            {
                                atLeastOneSignalRecreated = true;
                                signal = MeasurementSignalList.Instance.GetSignal(platformName, rasterName, variableName);
                            }
                            recorder.AddSignal(signal);
                            recorder.SetOriginRecorded(signal.Origin, recorded);
                            continue;
                        }
                        catch (Exception)
                        {
                            // Any exception while resolving or adding a signal is reported rather
                            // than thrown. The first failure creates the CreateRecorderSignals
                            // parent message, each failure adds a CreateRecorderSignal child
                            // naming the variable, platform display name and raster, and the loop
                            // continues with the next signal.
                            if (messageContainer == null)
                            {
                                messageContainer = Helpers.MessageHandlerAccess.MessageHandler.SubmitMessage(new CreateRecorderSignals(), null, null);
                            }

                            Helpers.MessageHandlerAccess.MessageHandler.SubmitMessage(new CreateRecorderSignal(variableName, platformDisplayName, rasterName), messageContainer, null);
                            continue;
                        }
                    }
                    //otherwise an inactive recorder
                    SignalInfo info = new SignalInfo();
                    info.PlatformName = platformName;
                    info.RasterName = rasterName;
                    info.VariableName = variableName;
                    info.Active = true;
                    info.Recorded = recorded;
                    // Inactive recorders always store Active as true and carry the Recorded flag
                    // read above; the platform name is the one resolved through the provider.
                    recorder.AddInactiveSignal(info);
                }
            }
            // One request, however many signals went through GetSignal.
            if (atLeastOneSignalRecreated)
            {
                MeasurementSignalList.Instance.AskRestartMeasuring();
            }

            return messageContainer;
        }

        /// <summary>
        /// Deserializes the Platform Triggers.
        /// </summary>
        public void DeserializePlatformTriggers(Platform platform)
        {
            // Only works when AvailableTriggers is a PlatformTriggers collection and the tree has
            // a section for this platform name; otherwise nothing is added.
            var secTriggers = platform.AvailableTriggers as PlatformTriggers;
            SectionTreeStorage secPlatform = GetPlatformSection(platform.Name);
            if (secTriggers != null && secPlatform != null)
            {
                SectionTreeStorage secPlatformTriggers = secPlatform.FindSection(SerializationTreeSection.PlatformTriggers);
                if (secPlatformTriggers != null)
                {
                    foreach (var secTrigger in secPlatformTriggers.SubSections)
                    {
                        // A new trigger is added for every stored section and then given the
                        // stored key, overwriting whatever key AddUniquePlatformTrigger assigned.
                        PlatformTrigger trigger = secTriggers.AddUniquePlatformTrigger();
                        trigger.Name = Convert.ToString(secTrigger[SerializationTreeSection.Key.Name]);
                        trigger.Key = Convert.ToUInt64(secTrigger[SerializationTreeSection.Key.UniqueKey]);
                        trigger.Condition = Convert.ToString(secTrigger[SerializationTreeSection.Key.Condition]);
                        trigger.Delay = Convert.ToDouble(secTrigger[SerializationTreeSection.Key.Delay]);
                        // The stored enabled flag is applied only when the trigger reports
                        // CanBeEnabled; otherwise Enabled becomes false.
                        trigger.Enabled = trigger.CanBeEnabled && Convert.ToBoolean(Convert.ToInt32(secTrigger[SerializationTreeSection.Key.Enabled]));
                        trigger.Timeout = Convert.ToDouble(secTrigger[SerializationTreeSection.Key.Timeout]);
                        trigger.TimeoutEnabled = Convert.ToBoolean(Convert.ToInt32(secTrigger[SerializationTreeSection.Key.TimeoutEnabled]));
                        SectionTreeStorage secVarMappings = secTrigger.FindSection(SerializationTreeSection.VariableMappings);
                        if (secVarMappings != null)
                        {
                            // Every mapping is added with the platform name stored on the
                            // VariableMappings section, matching how CreatePlatformsSection wrote
                            // it.
                            string mappingPlatformName = Convert.ToString(secVarMappings[SerializationTreeSection.Key.Platform]);
                            trigger.VariableMappings.PlatformName = mappingPlatformName;
                            foreach (var secVarMapping in secVarMappings.SubSections)
                            {
                                string symbolName = Convert.ToString(secVarMapping[SerializationTreeSection.Key.Symbol]);
                                string signalName = Convert.ToString(secVarMapping[SerializationTreeSection.Key.Signal]);
                                trigger.VariableMappings.Add(symbolName, signalName, mappingPlatformName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes the Duration Triggers.
        /// </summary>
        public void DeserializeDurationTriggers()
        {
            // Does nothing when the live collection is not a DurationTriggers instance or the tree
            // has no DurationTriggers section.
            var drTriggers = MeasurementSignalList.Instance.DurationTriggers as DurationTriggers;
            SectionTreeStorage secDrTriggers = GetMainSection(SerializationTreeSection.DurationTriggers);
            if (drTriggers != null && secDrTriggers != null)
            {
                foreach (var secDrTrigger in secDrTriggers.SubSections)
                {
                    ulong key = Convert.ToUInt64(secDrTrigger[SerializationTreeSection.Key.UniqueKey]);
                    // A section whose key already belongs to an ITrigger is skipped, so that
                    // trigger keeps its settings. A key held by any other object, or by none,
                    // leads to a new trigger.
                    if (!(MeasurementSignalList.Instance.GetMeasurementConfigurationObject(key) is ITrigger))
                    {
                        // Only restore triggers that do not exist yet.
                        DurationTrigger dr = new DurationTrigger(drTriggers);
                        dr.Key = key;
                        dr.Enabled = Convert.ToBoolean(Convert.ToInt32(secDrTrigger[SerializationTreeSection.Key.Enabled]));
                        dr.Name = Convert.ToString(secDrTrigger[SerializationTreeSection.Key.Name]);
                        dr.Delay = Convert.ToDouble(secDrTrigger[SerializationTreeSection.Key.Delay]);
                        dr.Duration = Convert.ToDouble(secDrTrigger[SerializationTreeSection.Key.Duration]);
                        drTriggers.Add(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes the Sample Count Triggers.
        /// </summary>
        public void DeserializeSampleCountTriggers()
        {
            // Mirrors DeserializeDurationTriggers, including the skip for keys already held by an
            // ITrigger, with SampleCount read in place of Duration.
            var scTriggers = MeasurementSignalList.Instance.SampleCountTriggers as SampleCountTriggers;
            SectionTreeStorage secScTriggers = GetMainSection(SerializationTreeSection.SampleCountTriggers);
            if (scTriggers != null && secScTriggers != null)
            {
                foreach (var secScTrigger in secScTriggers.SubSections)
                {
                    ulong key = Convert.ToUInt64(secScTrigger[SerializationTreeSection.Key.UniqueKey]);
                    if (!(MeasurementSignalList.Instance.GetMeasurementConfigurationObject(key) is ITrigger))
                    {
                        // Only restore triggers that do not exist yet.
                        SampleCountTrigger sc = new SampleCountTrigger(scTriggers);
                        sc.Key = key;
                        sc.Enabled = Convert.ToBoolean(Convert.ToInt32(secScTrigger[SerializationTreeSection.Key.Enabled]));
                        sc.Name = Convert.ToString(secScTrigger[SerializationTreeSection.Key.Name]);
                        sc.Delay = Convert.ToDouble(secScTrigger[SerializationTreeSection.Key.Delay]);
                        sc.SampleCount = Convert.ToInt32(secScTrigger[SerializationTreeSection.Key.SampleCount]);
                        scTriggers.Add(sc);
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes the <see cref="Acquisition"/> settings.
        /// </summary>
        public void DeserializeAcquisition()
        {
            //deserialize the acquisition
            var secAcq = GetMainSection(SerializationTreeSection.Acquisition);
            // Only trees built by CreateSectionsTree have this section, so while the temporary
            // tree is read the acquisition keeps its settings.
            if (secAcq != null)
            {
                IAcquisition acq = MeasurementSignalList.Instance.Acquisition;
                // Inside the section, absent keys are read as 0 or false by the Convert calls, so
                // values are replaced even when a key is missing.
                acq.MeasurementBufferSize = Convert.ToDouble(secAcq[SerializationTreeSection.Key.MeasurementBufferSize]);
                acq.BufferOverflowWarningEnabled = Convert.ToBoolean(Convert.ToInt32(secAcq[SerializationTreeSection.Key.BufferOverflowWarningEnabled]));
                acq.BufferOverflowWarningTime = Convert.ToDouble(secAcq[SerializationTreeSection.Key.BufferOverflowWarningTime]);
                // The three storage objects are filled from the sections of the same names that
                // CreateAcquisitionSection wrote; a missing subsection leaves its object
                // unchanged.
                DeserializeStorageInformation(secAcq, SerializationTreeSection.SaveMeasurementBuffer, acq.BufferRecorder.StorageInformation);
                DeserializeStorageInformation(secAcq, SerializationTreeSection.SaveDisplayedData, acq.SaveDisplayedDataSettings);
                DeserializeStorageInformation(secAcq, SerializationTreeSection.SaveFlightRecorderData, acq.SaveFlightRecorderDataSettings);
            }
        }

        /// <summary>
        /// Deserializes the recorders.
        /// </summary>
        public void DeserializeRecorders()
        {
            // Creates one live recorder per stored section. Signal lists are not read here;
            // DeserializeRecorderSignals adds them per platform when each platform finishes
            // configuring.
            var secRecorders = GetMainSection(SerializationTreeSection.Recorders);
            if (secRecorders != null)
            {
                foreach (var secRecorder in secRecorders.SubSections)
                {
                    ulong key = Convert.ToUInt64(secRecorder[SerializationTreeSection.Key.UniqueKey]);
                    var name = Convert.ToString(secRecorder[SerializationTreeSection.Key.Name]);
                    // CreateRecorder receives the stored name and key, so the recorder keeps the
                    // key it had in the file.
                    Recorder rec = MeasurementSignalList.Instance.Recorders.CreateRecorder(name, key);
                    // ModifySectionTree uses this id to find the recorder's section again when the
                    // loaded tree is saved.
                    rec.SectionTreeStorageId = secRecorder.UniqueID;
                    DeserializeRecorderProperties(rec, secRecorder);
                }
            }
        }

        /// <summary>
        /// Deserialize all recorder properties but not signal list, this is done lazily
        /// </summary>
        public void DeserializeRecorderProperties(Recorder recorder, SectionTreeStorage secRec)
        {
            //recorder configuration
            FillProp<bool>(
                secRec,
                SerializationTreeSection.Key.AutomaticSignalConfigurationEnabled,
                b => { recorder.AutomaticSignalConfigurationEnabled = b; }, ToBoolean);
            // Each FillProp leaves the recorder's current value in place when the key is missing.
            // The condition and storage readers below instead turn missing keys into 0, false or
            // an empty string.
            FillProp<bool>(secRec, SerializationTreeSection.Key.WriteToFileEnabled, b => { recorder.WriteToFileEnabled = b; }, ToBoolean);
            FillProp<bool>(secRec, SerializationTreeSection.Key.MeasurementTimestampsEnabled, b => { recorder.MeasurementTimestampsEnabled = b; }, ToBoolean);
            FillProp<bool>(secRec, SerializationTreeSection.Key.StartAudioSignalEnabled, b => { recorder.StartAudioSignalEnabled = b; }, ToBoolean);
            FillProp<bool>(secRec, SerializationTreeSection.Key.StopAudioSignalEnabled, b => { recorder.StopAudioSignalEnabled = b; }, ToBoolean);
            // DeserializeRecorderSignals later checks IsActive to choose between live signals and
            // SignalInfo records, so this must be set before signals are restored.
            FillProp<bool>(secRec, SerializationTreeSection.Key.Active, b => { recorder.IsActive = b; }, ToBoolean);
            DeserializeStartCondition(secRec, recorder.StartCondition);
            DeserializeStopCondition(secRec, recorder.StopCondition);
            DeserializeStorageInformation(secRec, SerializationTreeSection.StorageInformation, recorder.StorageInformation);
        }
        #region Recorder Deserialization Helper Methods

        /// <summary>
        /// Deserializes the recorder start condition settings.
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="startCondition"></param>
        private void DeserializeStartCondition(SectionTreeStorage storage, IRecorderStartCondition startCondition)
        {
            // Without a StartCondition section the condition keeps its current settings; with one,
            // every field is overwritten, and missing keys become 0, false or an empty string.
            SectionTreeStorage startSec = storage.FindSection(SerializationTreeSection.StartCondition);
            if (startSec != null)
            {//due to the default durationtrigger binding has to be done later
                startCondition.Enabled = Convert.ToBoolean(Convert.ToInt32(startSec[SerializationTreeSection.Key.Enabled]));
                startCondition.RecordingCycleCount = Convert.ToInt32(startSec[SerializationTreeSection.Key.RecordingCycleCount]);
                startCondition.SelectedTriggerRule = Convert.ToString(startSec[SerializationTreeSection.Key.SelectedTriggerRule]);
                startCondition.TriggerDelay = Convert.ToDouble(startSec[SerializationTreeSection.Key.TriggerDelay]);
            }
        }

        private void DeserializeStopCondition(SectionTreeStorage storage, IRecorderStopCondition stopCondition)
        {
            SectionTreeStorage stopSec = storage.FindSection(SerializationTreeSection.StopCondition);
            if (stopSec != null)
            {//due to the default durationtrigger binding has to be done later
                stopCondition.RecordingStopWarningEnabled = Convert.ToBoolean(Convert.ToInt32(stopSec[SerializationTreeSection.Key.RecordingStopWarningEnabled]));
                stopCondition.RecordingStopWarningTime = Convert.ToDouble(stopSec[SerializationTreeSection.Key.RecordingStopWarningTime]);
                stopCondition.SelectedTriggerRule = Convert.ToString(stopSec[SerializationTreeSection.Key.SelectedTriggerRule]);
                // The enum is stored as its integer and cast back directly, so a stored 1 becomes
                // (RecorderStopType)1.
                stopCondition.Type = (RecorderStopType)(Convert.ToInt32(stopSec[SerializationTreeSection.Key.Type]));
                stopCondition.TimeLimit = Convert.ToDouble(stopSec[SerializationTreeSection.Key.TimeLimit]);
                stopCondition.TriggerDelay = Convert.ToDouble(stopSec[SerializationTreeSection.Key.TriggerDelay]);
            }
        }

        /// <summary>
        /// Fills one IRecorderStorageInformation from the named subsection. It then replaces file
        /// types containing IdfExtension with the type GetFileType returns for Mf4Extension and
        /// submits an IDFMigration message for each replacement. A missing subsection leaves the
        /// object untouched.
        /// </summary>
        private void DeserializeStorageInformation(SectionTreeStorage storage, string sectionName, IRecorderStorageInformation rec)
        {
            SectionTreeStorage secAccess = storage.FindSection(sectionName);
            if (secAccess != null)
            {
                rec.AddToExperimentEnabled = Convert.ToBoolean(Convert.ToInt32(secAccess[SerializationTreeSection.Key.AddToExperimentEnabled]));
                rec.AutomaticSaveDialogEnabled = Convert.ToBoolean(Convert.ToInt32(secAccess[SerializationTreeSection.Key.AutomaticSaveDialogEnabled]));
                rec.AutomaticExportEnabled = Convert.ToBoolean(Convert.ToInt32(secAccess[SerializationTreeSection.Key.AutomaticExportEnabled]));
                rec.AutomaticExportFileNamePrefix = Convert.ToString(secAccess[SerializationTreeSection.Key.AutomaticExportFileNamePrefix]);
                rec.AutomaticExportFileType = Convert.ToString(secAccess[SerializationTreeSection.Key.AutomaticExportFileType]);
                rec.AutomaticExportFolder = Convert.ToString(secAccess[SerializationTreeSection.Key.AutomaticExportFolder]);
                rec.AutomaticNamingEnabled = Convert.ToBoolean(Convert.ToInt32(secAccess[SerializationTreeSection.Key.AutomaticNamingEnabled]));
                rec.AutomaticNamingMinimunDigits = Convert.ToInt32(secAccess[SerializationTreeSection.Key.AutomaticNamingMinimunDigits]);
                rec.AutomaticNamingStartIndex = Convert.ToInt32(secAccess[SerializationTreeSection.Key.AutomaticNamingStartIndex]);
                rec.Description = Convert.ToString(secAccess[SerializationTreeSection.Key.Description]);
                rec.FileNamePrefix = Convert.ToString(secAccess[SerializationTreeSection.Key.FileNamePrefix]);
                rec.AutomaticExportEnabled = Convert.ToBoolean(Convert.ToInt32(secAccess[SerializationTreeSection.Key.AutomaticExportEnabled]));
                rec.OpenInMeasurementDataPoolEnabled = Convert.ToBoolean(Convert.ToInt32(secAccess[SerializationTreeSection.Key.OpenInMeasurementDataPoolEnabled]));


                // Computed up front because it serves both as the replacement recording type and
                // as the type named in the recording migration message.
                var mf4Type = RecorderStorageInformation.GetFileType(FileTypeHelper.StreamingFilter, Mf4Extension);

                // The check runs only when the RecordingFileType key was present and has just been
                // applied. Contains matches the fragment anywhere, so any stored type whose text
                // includes IdfExtension is replaced. The message names the section and the new
                // type.
                if (FillProp(secAccess, SerializationTreeSection.Key.RecordingFileType, s => { rec.RecordingFileType = s; }, Convert.ToString)
                    && rec.RecordingFileType.Contains(IdfExtension))
                {
                    // IDF migration
                    // Since Release 9.0 IDF is no more supported in cdmstream case nor MCD files. This experiment has set the file type to that file type for the specific recorder. Ask the user to change it.
                    string topic = Resources.MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_RECORDINGFILETYPE;
                    Helpers.MessageHandlerAccess.MessageHandler.SubmitMessage(new IDFMigration(topic, sectionName, mf4Type), null, null);
                    rec.RecordingFileType = mf4Type;
                }

                // Checks the export type set earlier from the same section; a match is replaced by
                // the Mf4Extension type and reported under its own topic.
                if (rec.AutomaticExportFileType.Contains(IdfExtension))
                {
                    // IDF migration
                    // Since Release 9.0 IDF is no more supported in cdmstream case nor MCD files. This experiment has set the file type to that file type for the specific recorder.
                    // Ask the user to change it. This is really violation of MVVM. However recorder storage objects do not have a view model so far.
                    string topic = Resources.MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORTFILETYPE;
                    Helpers.MessageHandlerAccess.MessageHandler.SubmitMessage(new IDFMigration(topic, sectionName, rec.RecordingFileType), null, null);
                    rec.AutomaticExportFileType = RecorderStorageInformation.GetFileType(FileTypeHelper.StreamingFilter, Mf4Extension);
                }
                // Only extended storage objects restore MeasurementTimestampsEnabled, and only
                // when the key exists.
                if (rec is IRecorderStorageInformationExtended ext)
                {
                    FillProp<bool>(secAccess, SerializationTreeSection.Key.MeasurementTimestampsEnabled, b => { ext.MeasurementTimestampsEnabled = b; }, ToBoolean);
                }
            }
        }


        #endregion

        /// <summary>
        /// Deserializes the settings of the <see cref="TriggeredRaster"/>
        /// of the raster container with the given name.
        /// </summary>
        public void DeserializeTriggeredRaster(string rasterContainerName, TriggeredRaster triggeredRaster)
        {
            // Searches platform sections first and then their data logger sections, so the name
            // may belong to either. Nothing happens when no container section, Rasters section or
            // raster entry with that name exists.
            SectionTreeStorage secPlatform = GetRasterContainerSection(rasterContainerName);
            if (secPlatform != null)
            {
                var secRasters = secPlatform.FindSection(SerializationTreeSection.Rasters);
                if (secRasters != null)
                {
                    Func<SectionTreeStorage, bool> condition = sec => Convert.ToString(sec[SerializationTreeSection.Key.Name]) == triggeredRaster.Name;
                    // Matches on the Name key only, so the first entry with that name wins.
                    // Triggered entries are written before minimum sampling period entries, so a
                    // raster that has both is found through its triggered entry.
                    SectionTreeStorage secRaster = secRasters.SubSections.FirstOrDefault(condition);
                    if (secRaster != null)
                    {
                        // FillProp keeps the raster's current value for each missing key.
                        FillProp<bool>(secRaster, SerializationTreeSection.Key.AutoRepeatEnabled, b => { triggeredRaster.AutoRepeatEnabled = b; }, ToBoolean);
                        FillProp<bool>(secRaster, SerializationTreeSection.Key.MultiCaptureHistoryEnabled, b => { triggeredRaster.MultiCaptureHistoryEnabled = b; }, ToBoolean);
                        FillProp<int>(secRaster, SerializationTreeSection.Key.DownsamplingFactor, i => { triggeredRaster.DownsamplingFactor = i; }, Convert.ToInt32);

                        // When no AutoRepeatBehavior was stored and the raster is advanced
                        // triggered, EndBeforeTrigger is set explicitly. When the key exists, its
                        // integer is cast to AutoRepeatBehaviorType.
                        if (!FillProp(secRaster, SerializationTreeSection.Key.AutoRepeatBehavior, (int val) => { triggeredRaster.AutoRepeatBehavior = (AutoRepeatBehaviorType)val; }, Convert.ToInt32)
                            && triggeredRaster.IsAdvancedTriggered)
                        {
                            // Provide the old default behaviour to not break old experiments.
                            triggeredRaster.AutoRepeatBehavior = AutoRepeatBehaviorType.EndBeforeTrigger;
                        }
                        // Start and stop triggers are resolved last, from the same raster entry.
                        DeserializeRasterTriggers(secRaster, triggeredRaster);
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes the properties of <paramref name="rasterContainer"/>.
        /// </summary>
        public void DeserializeRasterContainerProperties(RasterContainer rasterContainer)
        {
            // The default raster name is looked up among the container's current rasters, so
            // inserted and additional rasters must exist by now. An unknown or missing name sets
            // DefaultRaster to null.
            SectionTreeStorage secPlatform = GetRasterContainerSection(rasterContainer.Name);
            if (secPlatform != null)
            {
                var rasterName = Convert.ToString(secPlatform[SerializationTreeSection.Key.DefaultRaster]);
                var raster = rasterContainer.Rasters.FirstOrDefault<IRasterInternal>(r => r.Name == rasterName);
                rasterContainer.DefaultRaster = raster;

                FillProp<bool>(secPlatform, SerializationTreeSection.Key.FilteredRastersView, b => { rasterContainer.FilteredRastersView = b; }, ToBoolean);
                FillProp<bool>(secPlatform, SerializationTreeSection.Key.UseDefaultRasterForParameters, b => { rasterContainer.UseDefaultRasterForParameters = b; }, ToBoolean);
            }
            // Runs even when the container has no stored section, so every call ends with
            // EnsureDefaultRaster.
            rasterContainer.EnsureDefaultRaster();
        }

        /// <summary>
        /// Deserializes the rasters to be displayed in ControlDesk.
        /// </summary>
        /// <returns>
        /// True, if we found the DisplayedRasters section, otherwise false.
        /// </returns>
        public bool DeserializeDisplayedRasters(RasterContainer rasterContainer)
        {
            // True means a DisplayedRasters section was found, even if none of its names matched.
            // The caller then skips AutoFillDisplayedRasters, so the displayed list can end up
            // empty.
            var result = false;
            SectionTreeStorage secPlatform = GetRasterContainerSection(rasterContainer.Name);
            if (secPlatform != null)
            {
                SectionTreeStorage secDisplayedRasters = secPlatform.FindSection(SerializationTreeSection.DisplayedRasters);
                if (secDisplayedRasters != null)
                {
                    result = true;
                    // The current list is cleared only when a stored section exists, and is then
                    // rebuilt in stored order.
                    rasterContainer.DisplayedRastersCollection.Clear();

                    var maxDisplayedRasters = MeasurementSignalList.Instance.GeneralProperties.MaximumNumberOfDisplayedRasters;

                    foreach (var secRaster in secDisplayedRasters.SubSections)
                    {
                        string rasterName = secRaster[SerializationTreeSection.Key.Name].ToString();
                        var raster = rasterContainer.Rasters.OfType<IRaster>().FirstOrDefault(r => r.Name == rasterName);
                        // Stored names with no live raster are skipped, and nothing more is added
                        // once MaximumNumberOfDisplayedRasters entries are in the list. With a
                        // maximum of 2 and stored [a, x, b, c], where x no longer exists, the
                        // result is [a, b].
                        if (raster != null && rasterContainer.DisplayedRastersCollection.Count < maxDisplayedRasters)
                        {
                            rasterContainer.DisplayedRastersCollection.Add(raster);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Deserializes the start and stop triggers of a triggered raster.
        /// </summary>
        private void DeserializeRasterTriggers(SectionTreeStorage secRaster, ITriggeredRasterInternal raster)
        {
            // A start trigger is bound only when the raster's platform is a Platform and the entry
            // has a StartTrigger key. The key is resolved through
            // GetMeasurementConfigurationObject; if it names no ITrigger, a new platform trigger
            // is added, given that key and used instead.
            if (raster.Platform is Platform platform && secRaster[SerializationTreeSection.Key.StartTrigger] is not null)
            {
                ulong uStartKey = Convert.ToUInt64(secRaster[SerializationTreeSection.Key.StartTrigger]);
                if (MeasurementSignalList.Instance.GetMeasurementConfigurationObject(uStartKey) is ITrigger startTrigger)
                {
                    raster.StartTrigger = startTrigger;
                }
                else
                {
                    // Assume it to be a platform trigger
                    var trigNew = platform.Triggers.AddUniquePlatformTrigger();
                    trigNew.Key = uStartKey;
                    raster.StartTrigger = trigNew;
                }
            }
            // Stop triggers need no platform. An unresolved key gets a new trigger whose kind
            // follows the raster type: a DurationTrigger raster gets a duration trigger, a
            // SampleCountTrigger raster a sample count trigger, both carrying the stored key. For
            // other raster types, the stop trigger stays as it was.
            if (secRaster[SerializationTreeSection.Key.StopTrigger] is not null)
            {
                ulong uStopKey = Convert.ToUInt64(secRaster[SerializationTreeSection.Key.StopTrigger]);
                if (MeasurementSignalList.Instance.GetMeasurementConfigurationObject(uStopKey) is ITrigger stopTrigger)
                {
                    raster.StopTrigger = stopTrigger;
                }
                else
                {
                    // Create a duration or sample count trigger depending on the raster type
                    if (raster.Type == RasterTypes.DurationTrigger)
                    {
                        var triggers = (DurationTriggers)MeasurementSignalList.Instance.DurationTriggers;
                        var trigNew = triggers.AddUniqueDurationTrigger();
                        trigNew.Key = uStopKey;
                        raster.StopTrigger = trigNew;
                    }
                    if (raster.Type == RasterTypes.SampleCountTrigger)
                    {
                        var triggers = (SampleCountTriggers)MeasurementSignalList.Instance.SampleCountTriggers;
                        var trigNew = triggers.AddUniqueSampleCountTrigger();
                        trigNew.Key = uStopKey;
                        raster.StopTrigger = trigNew;
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes the additional rasters of a <see cref="RasterContainer"/>.
        /// </summary>
        public void DeserializeAdditionalRasters(RasterContainer rasterContainer)
        {
            // Recreates only the entries with section name Additional, each from its stored
            // original raster name. Entries whose original raster no longer exists in the
            // container are skipped.
            SectionTreeStorage secPlatform = GetRasterContainerSection(rasterContainer.Name);
            if (secPlatform != null)
            {
                var secRasters = secPlatform.FindSection(SerializationTreeSection.Rasters);
                if (secRasters != null)
                {
                    foreach (var secRaster in secRasters.SubSections.Where(sec => sec.SectionName == SerializationTreeSection.Additional))
                    {
                        var origRasterName = Convert.ToString(secRaster[SerializationTreeSection.Key.OriginalRaster]);
                        var origRaster = rasterContainer.Rasters.OfType<ITriggeredRaster>().FirstOrDefault(r => r.Name == origRasterName);
                        if (origRaster != null)
                        {
                            var newRasterName = Convert.ToString(secRaster[SerializationTreeSection.Key.Name]);
                            // The new raster is created from the original and then receives its
                            // own stored settings, triggers and minimum sampling period. Here
                            // missing flag keys read as false and missing numbers as 0.
                            var raster = rasterContainer?.AddAdditionalRasterInternal(newRasterName, origRaster) as ITriggeredRasterInternal;
                            if (raster != null)
                            {
                                raster.MultiCaptureHistoryEnabled = Convert.ToBoolean(Convert.ToInt32(secRaster[SerializationTreeSection.Key.MultiCaptureHistoryEnabled]));
                                raster.AutoRepeatEnabled = Convert.ToBoolean(Convert.ToInt32(secRaster[SerializationTreeSection.Key.AutoRepeatEnabled]));
                                raster.AutoRepeatBehavior = (AutoRepeatBehaviorType)(Convert.ToInt32(secRaster[SerializationTreeSection.Key.AutoRepeatBehavior]));
                                if (raster is IRasterDownsampling rasterDS)
                                {
                                    rasterDS.DownsamplingFactor = Convert.ToInt32(secRaster[SerializationTreeSection.Key.DownsamplingFactor]);
                                }
                                DeserializeRasterTriggers(secRaster, raster);
                                DeserializeRaster(rasterContainer.Name, raster);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Inserts the enabled hardware polling rasters of a given platform.
        /// </summary>
        public void EnableHardwarePollingRasters(string platformName)
        {
            // Inserts each stored hardware polling raster by name into the live platform. Nothing
            // happens when the name is not a live Platform, or when the tree has no section or
            // polling list for it.
            SectionTreeStorage secPlatform = GetPlatformSection(platformName);
            Platform platform = MeasurementSignalList.Instance.Acquisition.Platforms.Item(platformName) as Platform;
            if (platform != null)
            {
                if (secPlatform != null)
                {
                    var secHardwareRasters = secPlatform.FindSection(SerializationTreeSection.EnabledHardwarePollingRasters);
                    if (secHardwareRasters != null)
                    {
                        foreach (var secRaster in secHardwareRasters.SubSections)
                        {
                            var name = Convert.ToString(secRaster[SerializationTreeSection.Key.Name]);
                            platform.InsertHardwarePollingRaster(name);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Deserializes the minimum sampling period of a raster.
        /// </summary>
        public void DeserializeRaster(string platform, IRasterInternal raster)
        {
            // Searches only platform sections, for an entry with section name Raster (not a
            // triggered entry) carrying the raster's name. When one is found, its
            // MinimumSamplingPeriod replaces the raster's value, with a missing key reading as 0.
            SectionTreeStorage secPlatform = GetPlatformSection(platform);
            if (raster != null && secPlatform != null)
            {
                var secRasters = secPlatform.FindSection(SerializationTreeSection.Rasters);
                if (secRasters != null)
                {
                    Func<SectionTreeStorage, bool> condition = sec => sec.SectionName == SerializationTreeSection.Raster && Convert.ToString(sec[SerializationTreeSection.Key.Name]) == raster.Name;
                    SectionTreeStorage secRaster = secRasters.SubSections.FirstOrDefault(condition);
                    if (secRaster != null)
                    {
                        var rateTransitionMSP = Convert.ToDouble(secRaster[SerializationTreeSection.Key.MinimumSamplingPeriod]);
                        raster.MinimumSamplingPeriod = rateTransitionMSP;
                    }

                }
            }
        }

        /// <summary>
        /// Deserialize all data loggers from a SectionTreeStorage.
        /// </summary>
        private void DeserializeDataLoggers(string platformName)
        {
            // Rebuilds every stored data logger of one platform, running for each logger the steps
            // FinishPlatformConfiguration runs for a platform: rasters, signals, container
            // properties and displayed rasters. Nothing happens when the live platform or its
            // DataLoggers section is missing.
            var plat = MeasurementSignalList.Instance.Acquisition.Platforms.FirstOrDefault(p => p.Name == platformName) as Platform;
            SectionTreeStorage secPlatform = GetPlatformSection(platformName);
            if (secPlatform != null)
            {
                SectionTreeStorage secDataLoggers = secPlatform.FindSection(SerializationTreeSection.DataLoggers);
                if (plat != null && secDataLoggers != null)
                {
                    foreach (var secDataLogger in secDataLoggers.SubSections)
                    {
                        var name = Convert.ToString(secDataLogger[SerializationTreeSection.Key.Name]);
                        DataLogger dl;
                        IEnumerable<string> additionalPlatformNames;
                        // For an MpPlatform, the logger is created from a map of member platform
                        // name to member logger name, read from the Member sections.
                        // Dictionary.Add throws ArgumentException when two members name the same
                        // platform.
                        if (plat is MpPlatform mpPlatform)
                        {
                            var dataLoggerNames = new Dictionary<string, string>();
                            var secMPDataLogger = secDataLogger.FindSection("MultiPlatform");
                            if (secMPDataLogger != null)
                            {
                                foreach (var secDataLoggerMapping in secMPDataLogger.SubSections.Where(s => s.SectionName == "Member"))
                                {
                                    var platName = Convert.ToString(secDataLoggerMapping[SerializationTreeSection.Key.PlatformName]);
                                    var dataLoggerName = Convert.ToString(secDataLoggerMapping[SerializationTreeSection.Key.DataLoggerName]);

                                    dataLoggerNames.Add(platName, dataLoggerName);
                                }
                            }

                            var mp = mpPlatform.AddDataLogger(name, dataLoggerNames) as MpDataLogger;
                            // Signals are restored per member data logger name, because
                            // CreateSignalListSection stored each signal under its own container's
                            // name; a plain logger restores only its own name.
                            additionalPlatformNames = mp.DataLoggers.Select(p => p.Name);
                            dl = mp;
                        }
                        else
                        {
                            dl = plat.AddDataLogger(name) as DataLogger;
                            additionalPlatformNames = dl.Name.AsSingleEnumerable();
                        }
                        dl.DisplayName = Convert.ToString(secDataLogger[SerializationTreeSection.Key.DisplayName]);
                        // Additional rasters come before signals and properties, so the stored
                        // default raster and displayed raster names can be matched against them.
                        DeserializeAdditionalRasters(dl);

                        foreach (var additionalName in additionalPlatformNames)
                        {
                            DeserializeSignals(additionalName);
                        }

                        DeserializeRasterContainerProperties(dl);
                        if (!DeserializeDisplayedRasters(dl))
                        {
                            dl.AutoFillDisplayedRasters();
                        }

                        // A non-empty stored identifier replaces the logger's own; an empty or
                        // missing one leaves it as created.
                        var mapping = Convert.ToString(secDataLogger[SerializationTreeSection.Key.UniqueIdentifier]);
                        if (!string.IsNullOrEmpty(mapping))
                        {
                            dl.UniqueIdentifier = mapping;
                        }
                    }
                    // Runs once, after all loggers of the platform exist.
                    plat.CheckDataLoggerIdentifier();
                }

            }
        }

        /// <summary>
        /// Deserializes the measurement instrument tree from the specified <see
        /// cref="IDSSerialize"/> stream.
        /// </summary>
        /// <param name="stream">
        /// The <see cref="IDSSerialize"/> stream to read from.
        /// </param>
        public void DeserializeToMemory(IDSSerialize stream)
        {
            // stopwatch for performance analysis
            ExacticksAccess.StartTimer("MeasurementConfiguration.Deserialize");

            // Replaces any earlier tree; nothing is applied to live objects here. The Deserialize
            // methods read this tree only while ExperimentLoading is true, because GetMainSection
            // picks tmpStorage otherwise.
            expStorage = new SectionTreeStorage(SerializationTreeSection.MeasurementConfiguration);
            expStorage.Deserialize(stream);

            // stop the performance counter
            ExacticksAccess.StopTimer("MeasurementConfiguration.Deserialize");
        }

        #endregion

        #region Section lookup
        /// <summary>
        /// Returns the current platform section.
        /// </summary>
        /// <param name="platformName">Name of the platform.</param>
        /// <returns></returns>
        private SectionTreeStorage GetPlatformSection(string platformName)
        {
            SectionTreeStorage secVar = null;
            // Only direct children of Platforms are compared, so a data logger name never matches;
            // GetRasterContainerSection also searches data loggers. Returns null when the tree,
            // the Platforms section or a matching name is missing, and the first match when names
            // repeat.
            SectionTreeStorage secPlatforms = GetMainSection(SerializationTreeSection.Platforms);
            if (secPlatforms != null)
            {
                var platFinder = new Func<SectionTreeStorage, bool>(sec => Convert.ToString(sec[SerializationTreeSection.Key.Name]) == platformName);
                secVar = secPlatforms.SubSections.FirstOrDefault(platFinder);
            }
            return secVar;
        }

        /// <summary>
        /// Get the raster container section; for a platform or data logger
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private SectionTreeStorage GetRasterContainerSection(string name)
        {
            // Search order: each platform section in turn, its own name before its data loggers,
            // and the first match returns. For platforms P1 (with logger L) and P2, asking for "L"
            // checks P1, then L under P1, and returns L's section without looking at P2. Returns
            // null when nothing matches.
            SectionTreeStorage rasterContainerSection = null;
            var allSections = GetMainSection(SerializationTreeSection.Platforms);

            if (allSections != null)
            {
                foreach (var platSection in allSections.SubSections)
                {
                    // Plaform ?
                    if (Convert.ToString(platSection[SerializationTreeSection.Key.Name]) == name)
                    {
                        return platSection;
                    }

                    // not a platform; try the data logger
                    var dlSections = platSection.FindSection(SerializationTreeSection.DataLoggers);
                    if (dlSections != null)
                    {
                        foreach (var dlSection in dlSections.SubSections)
                        {
                            if (Convert.ToString(dlSection[SerializationTreeSection.Key.Name]) == name)
                            {
                                return dlSection;
                            }
                        }
                    }
                }
            }
            return rasterContainerSection;
        }

        /// <summary>
        /// Returns one of the main sections of the section tree.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <returns></returns>
        private SectionTreeStorage GetMainSection(string sectionName)
        {
            SectionTreeStorage secResult = null;
            // Central switch for every section lookup: expStorage while ExperimentLoading,
            // tmpStorage otherwise. The result is null when the chosen tree is null or lacks the
            // section.
            var secTreeStorage = ExperimentLoading ? expStorage : tmpStorage;
            if (secTreeStorage != null)
            {
                secResult = secTreeStorage.FindSection(sectionName);
            }
            return secResult;
        }

        #endregion
    }

    #endregion
}
