// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.DSSerializeLib3.
// Behaviour: XMLSerializeClass really reads and writes a simple XML file (System.Xml.Linq), used by the recorder
// export/import (Recorder.Export/ImportSignals, Recorders.Import). OpenStream(Read) loads the file, OpenStream(Write)
// starts an empty document, CloseStream() saves it in write mode. Each section that SectionTreeStorage.Serialize writes
// is one element under the document's root; Deserialize reads them back in order.

using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Serialization;

namespace torneTec.DSSerializeLib3
{
    public interface XMLSerialize : IDSSerialize
    {
    }

    public class XMLSerializeClass : XMLSerialize
    {
        private const int Ok = 0;
        private const int Failed = -1;

        private XDocument document;
        private StreamMode mode;
        private string fileName;
        private int nextSection;

        public int OpenStream(StreamMode mode, string fileName)
        {
            if (this.document != null || string.IsNullOrEmpty(fileName))
            {
                return Failed;
            }

            try
            {
                this.document = mode == StreamMode.Read
                    ? XDocument.Load(fileName)
                    : new XDocument(new XElement("Root"));
            }
            catch (Exception ex) when (ex is IOException || ex is XmlException || ex is UnauthorizedAccessException)
            {
                return Failed;
            }

            if (this.document.Root == null)
            {
                this.document = null;
                return Failed;
            }

            this.mode = mode;
            this.fileName = fileName;
            this.nextSection = 0;
            return Ok;
        }

        public void WriteSection(string section)
        {
            this.document.Root.Add(XElement.Parse(section));
        }

        public string ReadSection()
        {
            XElement section = this.document.Root.Elements().ElementAtOrDefault(this.nextSection++);
            return section?.ToString(SaveOptions.DisableFormatting);
        }

        public int CloseStream()
        {
            if (this.document == null)
            {
                return Failed;
            }

            try
            {
                if (this.mode == StreamMode.Write)
                {
                    this.document.Save(this.fileName);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return Failed;
            }
            finally
            {
                this.document = null;
                this.fileName = null;
            }

            return Ok;
        }
    }
}
