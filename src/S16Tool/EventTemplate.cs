/*
 * An ordered list of event templates, looked up either by position or by fname, returning null
 * when none matches.
 */
using System.Collections.Generic;

namespace S16Tool
{
    public class EventTemplate
    {
        // Private fields --------------------------------------------------------------
        private List<SingleEventTemplate> eventTemplates = new List<SingleEventTemplate>();

        // Methods -------------------------------------------------------------------

        public SingleEventTemplate GetTemplateByIndex(uint index) 
        {
            // The index is unsigned, so only the upper bound needs checking.
            if (index >= eventTemplates.Count)
            {
                return null;
            }
            return eventTemplates[(int)index];
        }

        public void AddEventTemplate(string fname, string title, string src, string hmi) 
        {
            eventTemplates.Add(new SingleEventTemplate(fname, title, src, hmi));
        }

        public SingleEventTemplate FindSingleEventByName(string name) 
        {
            // When fnames repeat, only the first matching template is returned.
            int i = eventTemplates.FindIndex(x => x.fname == name);
            if (i < 0)
            {
                return null;
            }
            return eventTemplates[i];
        }
    }
}
