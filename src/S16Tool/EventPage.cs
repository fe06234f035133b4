/*
 * Events page: a plain Page rather than a FunctionPage, built with onlyConfig true. It provides
 * only translated texts: its title and the labels of its refresh, clear events and export buttons.
 */
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class EventPage : Page
    {
        public EventPage(Control _parent)
            : base(_parent, true)
        {
        }

        public override string Name
        {
            get
            {
                return Strings.T("Events");
            }
        }

        public override string ButtonTitle1
        {
            get
            {
                return Strings.T("Refresh");
            }
        }

        public override string ButtonTitle2
        {
            get
            {
                return Strings.T("Clear events");
            }
        }

        public override string ButtonTitle3
        {
            get
            {
                return Strings.T("Export to file");
            }
        }
    }
}
