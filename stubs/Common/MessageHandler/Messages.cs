// Stand-in for the maker's message handler assembly (torneTec.Common.MessageHandler):
// the message base class, its severities and dialog formats. The real catalog of message
// texts is not available, so a message's text is its module, number and parameters.
using System.Collections.Generic;

namespace torneTec.Common.MessageHandler
{
    public enum Severity
    {
        SeverityInformation,
        SeverityQuestion,
        SeverityWarning,
        SeverityError,
        SeverityFatal,
        Information,
    }

    public enum DialogFormat
    {
        Text,
        Ok,
        Knopf1,
        Knopf2,
        JaNein,
        KnopfOKAdditionalInformation,
    }

    public interface IMessage
    {
        IMessage Parent { get; set; }

        string GetMessageText();
    }

    public class BaseMessage : IMessage
    {
        private readonly List<string> parameters = new List<string>();

        public BaseMessage(Severity severity)
        {
            Severity = severity;
        }

        public Severity Severity { get; set; }

        public string ModuleName { get; set; }

        public int MainModuleNumber { get; set; }

        public int SubModuleNumber { get; set; }

        public int MessageCode { get; set; }

        public DialogFormat DialogFormat { get; set; }

        public IMessage Parent { get; set; }

        public IList<string> Parameters => parameters;

        public void AddParameter(object parameter)
        {
            parameters.Add(System.Convert.ToString(parameter, System.Globalization.CultureInfo.InvariantCulture));
        }

        public virtual string GetMessageText()
        {
            string text = $"{ModuleName} message {MainModuleNumber}/{SubModuleNumber}/{MessageCode}";
            return parameters.Count == 0 ? text : text + ": " + string.Join(", ", parameters);
        }
    }
}
