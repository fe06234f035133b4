/*
 * Parameters page, built with onlyConfig true, with buttons to load, save, print and reset
 * parameters, and a menu title. GetAllParameters collects every line of every fieldset into one
 * new list, which is the form Parameters expects for serializing and checking.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class ParametersPage : FunctionPage
    {
        public ParametersPage(Panel _parent)
            : base(_parent, true)
        {
            // The parameter set index starts at 0.
            ParameterSetIndex = 0;
        }

        public byte ParameterSetIndex
        {
            get;
            set;
        }

        public override string Name
        {
            get
            {
                return Strings.T("Parameters");
            }
        }

        public override string ButtonTitle1
        {
            get
            {
                return Strings.T("Load from file");
            }
        }

        public override string ButtonTitle2
        {
            get
            {
                return Strings.T("Save to file");
            }
        }

        public override string ButtonTitle3
        {
            get
            {
                return Strings.T("Print");
            }
        }

        public override string ButtonTitle4
        {
            get
            {
                return Strings.T("Reset to defaults");
            }
        }

        public override string MenuButtonTitle
        {
            get
            {
                return Strings.T("Set parameters");
            }
        }

        public List<Line> GetAllParameters()
        {
            // A new list is built, so the sorting done in Parameters does not reorder the
            // fieldsets' own lines. Until that sort, the lines stay in fieldset order.
            List<Line> fields = new List<Line>();
            foreach (Fieldset fs in functionList)
            {
                fields.AddRange(fs.lines);
            }

            return fields;
        }
    }
}
