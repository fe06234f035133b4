/*
 * A fieldset with a caller-given title. It builds its UI only when the base class reports it
 * active with at least one line, creating the group frame before the lines placed inside it.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace S16Tool
{
    public class AdvancedFieldset : Fieldset
    {

        public AdvancedFieldset(String name, String title)
            : base(name)
        {
            Title = title;
        }

        #region ui
        public override void CreateUI(Int32 y)
        {
            if (!PrepareLines())
            {
                return;
            }
            this.CreateFrame(y);
            this.CreateLinesUI();
        }
        #endregion ui
    }
}
