// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Serialization.
// IDSSerialize: a stream of serialized section trees. Sections are written and read back in order;
// each section is one XML element (as produced by SectionTreeStorage).
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.Common.Serialization
{
    public interface IDSSerialize
    {
        /// <summary>Opens the stream on a file; returns 0 on success.</summary>
        int OpenStream(StreamMode mode, string fileName);

        /// <summary>Closes the stream (a write stream stores its sections); returns 0 on success.</summary>
        int CloseStream();

        /// <summary>Appends one section (XML text) to the stream.</summary>
        void WriteSection(string section);

        /// <summary>Returns the next section (XML text) of the stream, or null when there is none.</summary>
        string ReadSection();
    }
}
