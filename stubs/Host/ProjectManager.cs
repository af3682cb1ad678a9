// Stand-in for the host's project manager (torneTec.ProjectExperimentInternalLib5): one active project with
// one experiment stored in a folder. Opening the experiment runs the load-experiment sequence, in which the
// components read the information they stored; closing stores it again and runs the close-experiment sequence.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Serialization;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.DSSerializeLib3;
using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.Host
{
    public class ProjectManager : IDSProjectManager6, IDSComponentSupport
    {
        private readonly ISequenceController sequenceController;
        private readonly Dictionary<string, IDSProjectExperimentSupport> components = new Dictionary<string, IDSProjectExperimentSupport>();
        private Project activeProject;

        public ProjectManager(ISequenceController sequenceController)
        {
            this.sequenceController = sequenceController;
        }

        public void AddComponent(string name, object component)
        {
            components[name] = (IDSProjectExperimentSupport)component;
        }

        public IDSProject GetActiveProject() => activeProject;

        public Experiment ActiveExperiment => activeProject?.Experiment;

        /// <summary>Opens the experiment in the folder, creating it when the folder holds none.</summary>
        public ICSCErrorInfo OpenExperiment(string folder)
        {
            Directory.CreateDirectory(folder);
            var experiment = new Experiment(folder);
            activeProject = new Project(experiment);

            var sequence = (LoadExperimentSequence)sequenceController.GetSequence(SequenceTypes.LoadExperiment);
            var context = (LoadExperimentContext)sequence.CreateInitialContext();
            context.IsCreating = !Directory.EnumerateFiles(experiment.Folder, "*.xml").Any();
            sequence.ReadExperimentInformation += ReadExperimentInformation;
            try
            {
                return sequence.Run(context);
            }
            finally
            {
                sequence.ReadExperimentInformation -= ReadExperimentInformation;
            }
        }

        /// <summary>Stores the components' information in the experiment folder.</summary>
        public void SaveExperiment()
        {
            foreach (KeyValuePair<string, IDSProjectExperimentSupport> component in components)
            {
                IDSSerialize stream = new XMLSerializeClass();
                stream.OpenStream(StreamMode.Write, ActiveExperiment.InformationFile(component.Key));
                component.Value.SaveExperimentInformation(stream);
                stream.CloseStream();
            }

            ActiveExperiment.Modified = 0;
        }

        public ICSCErrorInfo CloseExperiment()
        {
            SaveExperiment();
            ICSCSequence sequence = sequenceController.GetSequence(SequenceTypes.CloseExperiment);
            ICSCErrorInfo result = sequence.Run(sequence.CreateInitialContext());
            activeProject = null;
            return result;
        }

        private void ReadExperimentInformation(ICSCContext context)
        {
            if (((ICSCContextLoadExperiment)context).IsCreating)
            {
                return;
            }

            foreach (KeyValuePair<string, IDSProjectExperimentSupport> component in components)
            {
                IDSSerialize stream = new XMLSerializeClass();
                if (stream.OpenStream(StreamMode.Read, ActiveExperiment.InformationFile(component.Key)) == 0)
                {
                    component.Value.ReadExperimentInformation(stream);
                    stream.CloseStream();
                }
            }
        }
    }

    public class Project : IDSProject
    {
        public Project(Experiment experiment)
        {
            Experiment = experiment;
        }

        public Experiment Experiment { get; }

        public IDSExperiment GetActiveExperiment() => Experiment;
    }

    public class Experiment : IDSExperiment, IDSNavigatorItem6
    {
        public Experiment(string folder)
        {
            Folder = Path.GetFullPath(folder);
        }

        public string Folder { get; }

        public int Modified { get; set; }

        public string InformationFile(string componentName) => Path.Combine(Folder, componentName + ".xml");

        public string GetStoragePath(string componentName, string extension, int flags)
        {
            string path = Path.Combine(Folder, componentName);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
