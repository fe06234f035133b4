/*
 * On-line data page. Its Invalidate passes the call to each fieldset inside one suspended layout
 * pass, so the panel lays out once at the end. Every fieldset in its list must be an
 * OnlineFieldset, or the cast in the loop throws.
 */
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class OnlinePage : FunctionPage
    {
        public OnlinePage(Panel _parent)
            : base(_parent, true)
        {
        }

        public override string Name
        {
            get
            {
                return Strings.T("On-line data");
            }
        }

        public void Invalidate()
        {
            Parent.SuspendLayout();
            foreach (OnlineFieldset fieldSet in functionList)
            {
                fieldSet.Invalidate();
            }
            Parent.ResumeLayout(true);
        }
    }
}
