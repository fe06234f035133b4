/*
 * Defines the Advanced function page. It supplies translated labels for five buttons and can drop
 * three named fieldsets that are added at run time. Removal goes through
 * FunctionPage.RemoveFunctionByName, which also closes the gap each removed fieldset leaves.
 */
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class AdvancedPage : FunctionPage
    {

        public AdvancedPage(Panel _parent)
            : base(_parent, false)
        {
        }

        public override string Name
        {
            get
            {
                return Strings.T("Advanced");
            }
        }

        public override string ButtonTitle1
        {
            get
            {
                return Strings.T("Restart");
            }
        }

        public override string ButtonTitle2
        {
            get
            {
                return Strings.T("Flash/Memory");
            }
        }

        public override string ButtonTitle3
        {
            get
            {
                return Strings.T("Get perf.data");
            }
        }

        public override string ButtonTitle4
        {
            get
            {
                return Strings.T("Manual request");
            }
        }

        public override string ButtonTitle5
        {
            get
            {
                return Strings.T("VFS terminal");
            }
        }

        /// <summary>
        /// A name that is not in the list is skipped. This can therefore be called whether or not
        /// these fieldsets were added, and each one that is found moves the fieldsets below it up.
        /// </summary>
        public void RemoveDynamicFunctions()
        {
            RemoveFunctionByName("fs_flashRead");
            RemoveFunctionByName("fsPerformance");
            RemoveFunctionByName("manualRequest");
        }
    }
}
