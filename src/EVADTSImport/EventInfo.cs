/*
 * Description of an EVA-DTS event code (group, title, text), see AppCore.EventInfoDictionary.
 */
namespace zenlera.Vending.EVADTSImport
{
    public class EventInfo
    {
        public string Group { get; }
        public string Title { get; }
        public string Description { get; }

        public EventInfo(string _Group, string _Title, string _Description)
        {
            Group = _Group;
            Title = _Title;
            Description = _Description;
        }
    }
}
