using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using torneTec.Common.Serialization;
using torneTec.Common.Xml;
using torneTec.Common.CmnDS;
using torneTec.Common.Types.Serialization;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager
{
	/// <summary>
	/// This class converts the current settings to the new 1.2 format
	/// </summary>
	internal class LegacyInformationConverter
	{
		// sub sections into which new measurement configurations are stored
		private SectionTreeStorage secPlatforms;
		private SectionTreeStorage secSignalList;
		/// <summary>
		/// The root section into which everything is stored.
		/// </summary>
		public SectionTreeStorage SecRoot { get; private set; }
		// old raster information stored in the ControlDesk configuration
		private SectionTreeStorage secLegacyRoot;
		// keeper for incrementing index number of PlatformTrigger
		private UInt64 currentTriggerIndex = 1;

		/// <summary>
		/// Constructor. Reads the settings from ControlDesk and creates all necessary data structures.
		/// </summary>
		public LegacyInformationConverter(IDSSerialize stream)
		{
			// load old manager settings into this
			secLegacyRoot = new SectionTreeStorage("AppServerManager");
			// Each legacy raster is a subsection of this root, which ConvertLegacyInformation
			// iterates.
			secLegacyRoot.Deserialize(stream);
			// create new data structures
			SecRoot = new SectionTreeStorage("MeasurementConfiguration");
			var secDurationTriggers = new SectionTreeStorage("DurationTriggers");
			SecRoot.AddSubSection(secDurationTriggers);
			secPlatforms = new SectionTreeStorage("Platforms");
			SecRoot.AddSubSection(secPlatforms);
			secSignalList = new SectionTreeStorage("SignalList");
			SecRoot.AddSubSection(secSignalList);            
        }
		/// <summary>
		/// Creates a platform start trigger.
		/// </summary>
		/// <param name="startTriggerKey">The unique key of the PlatformTrigger</param>
		/// <param name="platformName">Name of the platform</param>
		/// <param name="secPlatform">Section of the target platform</param>
		/// <param name="secLegacy">Section containing the legacy information</param>
		private void CreateStartTrigger(UInt64 startTriggerKey, string platformName, SectionTreeStorage secPlatform, SectionTreeStorage secLegacy)
		{
			var secTriggers = secPlatform.FindSection("PlatformTriggers");
			var secTrigger = new SectionTreeStorage("PlatformTrigger");
			secTriggers.AddSubSection(secTrigger);
			secTrigger["UniqueKey"] = startTriggerKey;
			// The counter belongs to the converter instance, so names run "Platform Trigger 1",
			// "2", ... across all platforms.
			secTrigger["Name"] = "Platform Trigger " + (currentTriggerIndex++);
			// Only the exact text "On" enables the trigger; any other value disables it.
			secTrigger["Enabled"] = secLegacy["TriggerState"].ToString() == "On";
			secTrigger["Delay"] = secLegacy["Delay"];
			var nTriggerType = Convert.ToInt32(secLegacy["TriggerType"]);
			// A type of -1 leaves the trigger without a Condition or VariableMappings.
			if (nTriggerType != -1) // if there is a trigger condition
			{
				// The same symbol is used in the condition and in the mapping below; both must
				// match.
				string sigName = "Sig1"; // fix symbol name (from ManagerConstants)
				string edgeType = secLegacy["TriggerEdge"].ToString() == "Pos" ? "posedge" : "negedge";
				// The invariant culture keeps a decimal point, giving a condition such as "posedge
				// ( Sig1, 0.5 )" regardless of locale.
				string triggerLevel = Convert.ToString(secLegacy["TriggerLevel"], System.Globalization.CultureInfo.InvariantCulture);
				string triggerCondition = String.Format("{0} ( {1}, {2} )", edgeType, sigName, triggerLevel);
				secTrigger["Condition"] = triggerCondition;
				var secMapping = new SectionTreeStorage("VariableMappings");
                secTrigger.AddSubSection(secMapping);
				secMapping["Platform"] = platformName;
				var secVariable = new SectionTreeStorage("VariableMapping");
                secMapping.AddSubSection(secVariable);
				secVariable["Symbol"] = sigName;
				// Quotes are removed from the legacy signal name, as with the measure signals.
				secVariable["Signal"] = secLegacy["TriggerSignal"].ToString().Replace("\"", "");                
            }
		}

		/// <summary>
		/// Creates the stop trigger for the duration triggered raster. Since this is not PlatformTrigger-dependant, it must not be contained in the secPlatform, but in the secRoot.
		/// </summary>
		/// <param name="stopTriggerKey">The unique key of the StopTrigger. Converted from raster index.</param>
		/// <param name="secLegacy">Section containing the legacy information</param>
		private void CreateStopTrigger(UInt64 stopTriggerKey, SectionTreeStorage secLegacy)
		{             
			// Stop triggers go into the shared MeasurementSignalList instance, not into the
			// DurationTriggers section of SecRoot, which stays empty.
			var durationTriggers = MeasurementSignalList.Instance.DurationTriggers as DurationTriggers;
			var sampleCountTriggers = MeasurementSignalList.Instance.SampleCountTriggers as SampleCountTriggers;
            double nLength = Convert.ToDouble(secLegacy["Length"]);
			string timebase = Convert.ToString(secLegacy["TimeBase"]);
            
            // A time base of "1" means the length counts samples; the result is truncated, for
            // example 1000 / 3 gives 333.
            if (timebase == "1")	// use sample count trigger
			{
				var stopTrigger = sampleCountTriggers.AddUniqueSampleCountTrigger();
				stopTrigger.Key = stopTriggerKey;
				stopTrigger.Enabled = true;
				stopTrigger.UserChanged = true;
				int nDownsampling = Convert.ToInt32(secLegacy["Downsampling"]);
				stopTrigger.SampleCount = (int)(nLength / nDownsampling);
			}
			else	// use duration trigger
			{
				var durationTrigger = durationTriggers.AddUniqueDurationTrigger();
				durationTrigger.Key = stopTriggerKey;
				durationTrigger.Enabled = true;
				durationTrigger.UserChanged = true;
				Convert.ToDouble(timebase);
				durationTrigger.Duration = nLength;
			}			
		}
		/// <summary>
		/// Converts the signal infos in the legacy section into the new format (SignalList section)
		/// </summary>
		/// <param name="rasterName">The name of the raster</param>
		/// <param name="platformName">The name of the platform</param>
		/// <param name="secLegacy">The legacy section</param>
		private void ConvertSignalInfos(string rasterName, string platformName, SectionTreeStorage secLegacy)
		{
			int nMeasureSigs = Convert.ToInt32(secLegacy["MeasureListSize"]);
			// Legacy keys are numbered from 1 to MeasureListSize; a size of 0 adds nothing.
			for (int i = 1; i <= nMeasureSigs; ++i)
			{
				string sKeyMeasureSig = string.Format("MeasureSignal{0}", i);
				string sKeyMeasureSigState = string.Format("MeasureSignalState{0}", i);
				string sigName = Convert.ToString(secLegacy[sKeyMeasureSig]).Replace("\"", "");
				int measureState = Convert.ToInt32(secLegacy[sKeyMeasureSigState]);
				// Variables are matched by name only, so a signal measured in several rasters
				// shares one Variable section and gets one Signal child per raster.
				Func<SectionTreeStorage, bool> finder = sec => Convert.ToString(sec["Name"]) == sigName;
				var secVariable = secSignalList.SubSections.FirstOrDefault(finder);
				if (secVariable == null)
				{
					secVariable = new SectionTreeStorage("Variable");
                    secSignalList.AddSubSection(secVariable);
					secVariable["Name"] = sigName;
					secVariable["Platform"] = platformName;
					secVariable["Active"] = false;
				}
				var secSignal = new SectionTreeStorage("Signal");
				secVariable.AddSubSection(secSignal);
				secSignal["Raster"] = rasterName;
				// Active only ever goes from false to true, so a variable is active if any raster
				// measures it.
				if (measureState != 0)
				{
					secVariable["Active"] = true;
				}
			}
		}

		/// <summary>
		/// Converts raster infos, including firing mode, triggers, and signal infos into the new format.
		/// </summary>
		/// <param name="secLegacy"></param>
		private void ConvertRasterInfo(SectionTreeStorage secLegacy)
		{
			// fixup raster name to not include the sampling time
			var rasterName = secLegacy.SectionName.Substring(secLegacy.SectionName.LastIndexOf(" - ") + 3);
			// Drops a trailing " : <digits>" sampling suffix, so "Dev - Fast : 10" becomes "Fast :
			// 10" after the substring above and then "Fast".
			rasterName = Regex.Replace(rasterName, " : \\d+$", string.Empty);
            Match match = Regex.Match(rasterName, @"^Service #(\d+)$");
            GroupCollection groups = match.Groups;
            int num = 0;
            // A "Service #n" raster is renamed with its number decremented, for example "Service
            // #3" becomes "Service(#2)"; other names stay unchanged.
            if (groups.Count > 1 && Int32.TryParse(groups[1].Value, out num))
            {
                rasterName = String.Format("Service(#{0})", num - 1);
            }
			var platformName = secLegacy["TargetName"].ToString();
			// find or create platform section
			var secPlatform = secPlatforms.SubSections.FirstOrDefault(sec => Convert.ToString(sec["Name"]) == platformName);
			if (secPlatform == null)
			{
				secPlatform = new SectionTreeStorage("Platform");
				secPlatform["Name"] = platformName;
				secPlatforms.AddSubSection(secPlatform);
                secPlatform.AddSubSection(new SectionTreeStorage("PlatformTriggers"));
                secPlatform.AddSubSection(new SectionTreeStorage("Rasters"));
			}
            // Both subsections exist here, because a new platform gets them when created;
            // CreateStartTrigger relies on "PlatformTriggers" being present.
            var secTriggers = secPlatform.FindSection("PlatformTriggers");
			var secRasters = secPlatform.FindSection("Rasters");
            
            // Both keys come from the provider, so start and stop triggers never share a key, and
            // the raster can reference them before the triggers are created.
            UInt64 startTriggerKey = UniqueKeyProvider.GetFreeKey();
			UInt64 stopTriggerKey = UniqueKeyProvider.GetFreeKey();


			var secPRaster = new SectionTreeStorage("PlatformTriggered");
			secRasters.AddSubSection(secPRaster);
			secPRaster["Name"] = rasterName;
			secPRaster["AutoRepeatEnabled"] = secLegacy["AutoRepeat"];
			secPRaster["DownsamplingFactor"] = secLegacy["Downsampling"];
			secPRaster["StartTrigger"] = startTriggerKey;
			secPRaster["StopTrigger"] = stopTriggerKey;
            CreateStartTrigger(startTriggerKey, platformName, secPlatform, secLegacy);
			CreateStopTrigger(stopTriggerKey, secLegacy);
            ConvertSignalInfos(rasterName, platformName, secLegacy);
		}
		/// <summary>
		/// This is the main workhorse function. Iterates over all old raster sections and calls ConvertRasterInfo
		/// </summary>
		public void ConvertLegacyInformation()
		{
			foreach (SectionTreeStorage secLegacy in secLegacyRoot.SubSections)
			{
				var task = Convert.ToInt32(secLegacy["TaskNumber"]);
				// Legacy sections with task number 0 are skipped entirely.
				if (task != 0)  // ignore tasks without task number
				{
					ConvertRasterInfo(secLegacy);
				}
			}
		}
		/// <summary>
		/// Adjusts the MP paths. Since ControlDesk only supports back-mapping for one platform (i.e. the MPPlatform), all systems / platforms only used by the MPPlatform must become sub-systems and the path names have to be adjusted accordingly. As there is no way to change a sub system into a platform, a warning is emitted when the configuration is saved.
		/// </summary>
		/// <param name="platformMP">The MPPlatform</param>
		/// <param name="platformNameSub">The sub platform (monitoring)</param>
		/// <param name="varDescName">An arbitrary variable description name in the monitoring system</param>
		private void AdjustMPPaths(MpPlatform platformMP, string platformNameSub, string varDescName)
		{
			// determine the platform name used by MP (should be "Platform" but who knows)
			var platformNameMP = platformMP.Name;
			// get genuine prefix for monitoring system
			var prefixMonitoring = varDescName.Substring(0, varDescName.LastIndexOf('.')).ToLower() + '/';
			// fixup signal name list
			Func<SectionTreeStorage, bool> finder = sec => Convert.ToString(sec["Platform"]) == platformNameMP;
			foreach (var sec in secSignalList.SubSections.Where(finder))
			{
				var sigName = Convert.ToString(sec["Name"]);
				if (sigName.StartsWith(prefixMonitoring))
				{
					var strippedSignalName = sigName.Substring(prefixMonitoring.Length);
					sec["Name"] = strippedSignalName;
					sec["Platform"] = platformNameSub;
				}
			}
			// fixup trigger variable names
			var triggers = (IEnumerable<IPlatformTrigger>)platformMP.AvailableTriggers;
			foreach (PlatformTrigger trigger in triggers)
			{
				var mappings = trigger.VariableMappings;
				// Only triggers mapping exactly one variable on the MP platform are moved to the
				// sub platform.
				if (mappings.PlatformName == platformNameMP && mappings.Count == 1)
				{
					var mapping = mappings.Item(0);
					var signalName = mapping.UniqueName;
					if (mapping.UniqueName.StartsWith(prefixMonitoring))
					{
						var strippedSignalName = signalName.Substring(prefixMonitoring.Length);
						mapping.UniqueName = strippedSignalName;
						mappings.PlatformName = platformNameSub;
					}
				}
			}
		}
		/// <summary>
		/// Adjust the MP paths given the MPPlatform. Similar to above, except that the variable descriptions must be loaded from the variables management.
		/// </summary>
		/// <param name="platformMP">The MPPlatform </param>
		public void AdjustMPPaths(MpPlatform platformMP)
		{
			// Any exception ends the adjustment silently, and changes made before it are kept.
			try
			{
				var varServices = Common.Types.Utilities.ServiceAccess.GetService<Common.VariableServicesInterfaces.IVsVariableServicesManager>();
				var varManagement = varServices.VariablesManagement;
				foreach (IPlatform platform in platformMP.Platforms)   // pick platform names used in MP
				{
					var varDescs = varManagement.GetVariableDescriptionsForPlatform(platform.Name);  // pick any variable description of the platform
					for (int i = 0; i < varDescs.Count; ++i)
					{
						var varDesc = varDescs.Item(i);
						if (varDesc.VariableDescription.Active != 0)
						{
							var varDescName = varDesc.VariableDescription.Information.Name;
							AdjustMPPaths(platformMP, platform.Name, varDescName);
                            // The first active variable description is enough to derive the
                            // prefix, so one adjustment runs per platform.
                            break;
                        }
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
