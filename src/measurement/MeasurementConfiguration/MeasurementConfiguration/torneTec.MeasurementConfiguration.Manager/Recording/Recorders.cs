/*
 * Keeps the recorders of one acquisition. It creates recorders with the first free default name
 * and imports them from XML, either interactively through a file dialog and a rename prompt, or by
 * path and name. Explorer and automation callers can look recorders up by index or display name.
 * Each added recorder's PropertyChanged is hooked so the aggregate start and stop flags are
 * re-announced. Removal unhooks the recorder and disposes it. The collection also forwards
 * RecorderStarted and RecorderStopped events to listeners.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.Common.MessageHandler;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Serialization;
using torneTec.Common.Types.Collections;
using torneTec.Common.Types.Serialization;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.Windows.Dialogs.InputDialog;
using torneTec.DSSerializeLib3;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Common.Configuration;
using torneTec.Common.OsUtilities.FileSystem;
using torneTec.MeasurementConfiguration.Helpers;

namespace torneTec.MeasurementConfiguration.Manager.Recording
{
    internal class Recorders : MonitoredCollection<Recorder>, IRecorders, IRecordersEventsInvoker
    {
        /// <summary>
        /// Passed to every Recorder this collection constructs.
        /// </summary>
        private readonly Acquisition acquisition;
        private readonly IPlatforms platforms;

        public Recorders(Acquisition acquisition)
        {
            this.acquisition = acquisition;
            platforms = acquisition.Platforms;
        }

        /// <summary>
        /// Get default description from template file
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultDescriptionFromTemplateFile()
        {
            // Stays empty when the environment service is missing, the file does not exist or
            // reading fails.
            string defaultDescription = string.Empty;

            IEnvironmentAccessor environmentAccessor = ServiceAccess.GetService<IEnvironmentAccessor>();
            if (environmentAccessor != null)
            {

                string templateFile = environmentAccessor.ApplicationSettingsPath + @"\Recording_Default_Description.txt";

                try
                {
                    if (File.Exists(templateFile))
                    {
                        // The file's whole text becomes the initial Description of every recorder
                        // created through CreateRecorder(name).
                        System.IO.StreamReader file = new System.IO.StreamReader(templateFile);
                        defaultDescription = file.ReadToEnd();
                        file.Close();
                    }
                }
                catch (Exception)
                {
                    //ignore
                }
            }

            return defaultDescription;
        }

        /// <summary>
        /// Items compatible with the explorer.
        /// </summary>
        /// <param name="item">Object name or index.</param>
        /// <returns>Result item.</returns>
        public IRecorder Item(object item)
        {
            // A boxed int is taken as a position and a string as a display name; an unmatched
            // string returns null. Any other type, null included, throws ArgumentException.
            if (item is int)
                return this[(int)item];

            if (item is string)
                return this.FirstOrDefault<Recorder>(rec => rec.DisplayName == item as string);

            throw new ArgumentException();
        }

        /// <summary>
        /// Determines whether a specified object exists with the given name.
        /// </summary>
        /// <param name="name">Name to verify.</param>
        /// <returns>true if it exists, otherwise false.</returns>
        public bool Contains(string name)
        {
            // Matches DisplayName, while creation and import check uniqueness against Name.
            return this.Any<Recorder>(rec => rec.DisplayName == name);
        }

        IEnumerator<IRecorder> IEnumerable<IRecorder>.GetEnumerator()
        {
            // Exposes the recorders as IRecorder for the interface enumeration.
            foreach (var rec in this)
                yield return rec;
        }

        IRecorder IRecorders.CreateRecorder()
        {
            return CreateRecorder();
        }

        public event RecorderStartedEventHandler RecorderStarted;
        public event RecorderStoppedEventHandler RecorderStopped;

        public void RaiseRecorderStarted(IRecorder recorder, double startTime)
        {
            // The null check avoids invoking the event when nothing is subscribed.
            if (RecorderStarted != null)
                RecorderStarted(recorder, startTime);
        }

        public void RaiseRecorderStopped(IRecorder recorder, double stopTime, string path)
        {
            if (RecorderStopped != null)
                RecorderStopped(recorder, stopTime, path);
        }

        /// <summary>
        /// Creates a new recorder. Name and index of FileNamePrefix are adjusted.
        /// </summary>
        /// <returns>The created recorder instance.</returns>
        public Recorder CreateRecorder()
        {
            // Picks the smallest number whose formatted default name is free. For example, if the
            // names for 1 and 2 exist, the entry gets Index 3, and that index also feeds both file
            // prefixes.
            var existingNames = new HashSet<string>(this.Select((Recorder rec) => rec.Name));
            // Range is lazy, so First stops at the first free number rather than enumerating the
            // whole range.
            var entry = Enumerable.Range(1, int.MaxValue)
                                   .Select(i => new { Name = string.Format(Resources.stringRecorderDefaultName, i), Index = i })
                                   .First(item => !existingNames.Contains(item.Name));

            var recorder = CreateRecorder(entry.Name);
            // Replaces the name-based prefixes that CreateRecorder(string) just set with
            // index-based ones.
            recorder.StorageInformation.FileNamePrefix = string.Format(Resources.stringRecorderDefaultFileName, entry.Index);
            recorder.StorageInformation.AutomaticExportFileNamePrefix = string.Format(Resources.stringRecorderDefaultExportFileName, entry.Index);

            return recorder;
        }

        public void ImportRecorder()
        {
            // Every exception while reading or building the recorder is caught below and reported
            // as one ImportRecorder message instead of propagating.
            var dialog = new OpenFileDialog();
            dialog.Filter = Serializer.FilterXml;

            if (DialogResult.OK == dialog.ShowDialog())
            {
                try
                {
                    // Open the XML.
                    var root = new SectionTreeStorage("Recorder");
                    IDSSerialize stream = new XMLSerializeClass();
                    stream.OpenStream(StreamMode.Read, dialog.FileName);

                    root.Deserialize(stream);
                    stream.CloseStream();

                    var serializer = MeasurementSignalList.Instance.Serializer;

                    // With this name, the config is imported.
                    var newName = Convert.ToString(root["Name"]);
                    var nameOk = true;

                    // Another recorder has the same name, so let the user modify it.
                    if (this.Any<Recorder>(rec => rec.Name == newName))
                    {
                        nameOk = false;

                        var existingNames = new List<string>();
                        foreach (var recorder in this)
                            existingNames.Add(recorder.Name);

                        // The validator gets the current names, so the dialog refuses any name
                        // that is already taken.
                        var dialogViewModel = new InputDialogViewModel(Resources.stringImportRecorderRenameDialogCaption,
                            Resources.stringImportRecorderRenameDialogDescription,
                            newName,
                            new UniqueNameValidationProvider(existingNames,
                                                             Resources.stringImportRecorderProvideNewName,
                                                             Resources.stringImportRecorderNameAlreadyExists));
                        var dialog1 = new InputDialogView(dialogViewModel) { Owner = System.Windows.Application.Current.MainWindow };
                        var dialogResult = dialog1.ShowDialog();
                        if (dialogResult.HasValue && dialogResult.Value)
                        {
                            nameOk = true;
                            newName = dialogViewModel.Value.Trim();
                        }
                    }

                    // Create the signal list.
                    if (nameOk)
                    {
                        // Built directly rather than through CreateRecorder, so it gets no default
                        // prefixes, template description or created event. It joins the collection
                        // only after properties and signals are read.
                        var recorder = new Recorder(acquisition) { Name = newName };
                        serializer.DeserializeRecorderProperties(recorder, root);
                        var sectionSignalList = root.FindSection("SignalList");
                        var messageCollection = serializer.DeserializeRecorderSignals(recorder, sectionSignalList.SubSections);

                        // A non-null result holds signal messages; the recorder is still added.
                        if (messageCollection != null)
                            MessageHandlerAccess.MessageHandler.DisplayMessages(messageCollection, messageCollection, Resources.stringDisplayModuleName);

                        this.Add(recorder);

                        // Add() adds the entry as last one, so we got to trigger the automatic selection again.
                        var startViewModel = recorder.StartCondition as PropertyChangedBase;
                        var endViewModel = recorder.StopCondition as PropertyChangedBase;
                        // Both conditions must be PropertyChangedBase for the selection refresh to
                        // run.
                        if (null != startViewModel && null != endViewModel)
                        {
                            startViewModel.RaisePropertyChanged("SelectedTriggerRule");
                            endViewModel.RaisePropertyChanged("SelectedTriggerRule");
                        }
                    }
                }
                catch
                {
                    // Oops, something failed!
                    var messageCollection = MessageHandlerAccess.MessageHandler.SubmitMessage(new ImportRecorder(dialog.FileName));

                    MessageHandlerAccess.MessageHandler.DisplayMessages(messageCollection, messageCollection, Resources.stringDisplayModuleName);
                }
            }
        }

        /// <summary>
        /// Non-interactive import: no dialogs are shown, and failures reach the caller as
        /// exceptions. A file whose root has no sections or no values throws a COMException
        /// carrying the ImportRecorder message text.
        /// </summary>
        public Recorder Import(string fullPath, string newName)
        {
            // Open the XML.
            var root = new SectionTreeStorage("Recorder");
            IDSSerialize stream = new XMLSerializeClass();
            stream.OpenStream(StreamMode.Read, fullPath);

            root.Deserialize(stream);
            stream.CloseStream();

            // If either the sections or the values are missing, the import is canceled.
            if (!root.SubSections.Any() || !root.Values.Any())
                throw new COMException(MessageHandlerAccess.MessageHandler.SubmitMessage(new ImportRecorder(fullPath)).GetMessageText());

            // CreateRecorder already adds the recorder, so a later failure has to remove it again.
            var recorder = CreateRecorder();
            var oldName = recorder.Name;
            // Name priority is newName, then the Name stored in the XML, then the generated
            // default. For example, with newName empty and an XML name already used, the default
            // name is kept.
            var proposedName = string.IsNullOrEmpty(newName) ? Convert.ToString(root["Name"]) : newName;

            if (string.IsNullOrEmpty(proposedName) || this.Any<Recorder>(rec => rec.Name == proposedName))
                proposedName = oldName;

            // Create the signal list.
            recorder.Name = proposedName;
            var serializer = MeasurementSignalList.Instance.Serializer;
            try
            {
                serializer.DeserializeRecorderProperties(recorder, root);
            }
            catch
            {
                // Remove triggers ItemRemoved, which unhooks and disposes the recorder before the
                // exception is rethrown.
                Remove(recorder);
                throw;
            }

            // We expect only one saved signal list.
            var sectionSignalList = root.FindSection("SignalList");
            // A file without a SignalList section still yields a recorder, just without imported
            // signals.
            if (sectionSignalList != null)
            {
                var message = serializer.DeserializeRecorderSignals(recorder, sectionSignalList.SubSections);
                if (null != message)
                    MessageHandlerAccess.MessageHandler.DisplayMessages(message, message, Resources.stringDisplayModuleName);
            }

            return recorder;
        }

        /// <summary>
        /// CreateRecorder with name.
        /// </summary>
        /// <param name="name">Name to be used for recorder name.</param>
        /// <param name="key">#ComponentAutomationAPI Key to be restored.</param>
        /// <returns>Newly created instance.</returns>
        public Recorder CreateRecorder(string name, ulong key = 0)
        {
            var recorder = new Recorder(acquisition, key) { Name = name };
            Add(recorder);
            // The created event fires only for recorders whose SaveMeasurementBufferEnabled is
            // false.
            if (!recorder.SaveMeasurementBufferEnabled)
            {
                var invoker = MeasurementSignalList.Instance.EventsInvoker;
                if (null != invoker)
                    invoker.InvokeMeasurementRecorderCreated(recorder.AutomationObject);
            }
            // Removes every character PathUtility reports as invalid in a file name, then appends
            // an underscore to form the prefix.
            string fileName = string.Join(string.Empty, name.Split(PathUtility.GetInvalidFileNameChars())) + "_";

            recorder.StorageInformation.FileNamePrefix = fileName;
            recorder.StorageInformation.AutomaticExportFileNamePrefix = fileName + Resources.stringRecorderDefaultExportFileNameNoIndex;
            // The template file is read again each time a recorder is created.
            recorder.StorageInformation.Description = GetDefaultDescriptionFromTemplateFile();

            return recorder;
        }

        /// <summary>
        /// The very first new recorder shall have automatic signal configuration enabled.
        /// </summary>
        public void CreateInitialRecorder()
        {
            // Goes through the parameterless overload, so the initial recorder gets the first free
            // default name and index-based prefixes.
            CreateRecorder().AutomaticSignalConfigurationEnabled = true;
        }

        protected override void ItemAdded(Recorder recorder)
        {
            // Lets the aggregate Can* flags follow each recorder's changes.
            recorder.PropertyChanged += OnRecorderPropertyChanged;
        }

        protected override void ItemRemoved(Recorder recorder)
        {
            recorder.PropertyChanged -= OnRecorderPropertyChanged;
            // Removed recorders are disposed, so callers must not keep using them.
            recorder.Dispose();
        }

        protected void OnRecorderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised for every property change of any recorder, whatever the property name.
            RaisePropertyChanged("CanBeStarted");
            RaisePropertyChanged("CanStartTriggerBeInvoked");
            RaisePropertyChanged("CanBeStopped");
        }

        [Browsable(false)]
        public bool CanBeStarted
        {
            // True if at least one recorder can start; false for an empty collection. The two
            // flags below follow the same rule.
            get { return this.Any<Recorder>(r => r.CanBeStarted); }
        }

        [Browsable(false)]
        public bool CanStartTriggerBeInvoked
        {
            get { return this.Any<Recorder>(r => r.CanStartTriggerBeInvoked); }
        }

        [Browsable(false)]
        public bool CanBeStopped
        {
            get { return this.Any<Recorder>(r => r.CanBeStopped); }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
