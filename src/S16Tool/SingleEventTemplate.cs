/*
 * One event template whose fields are fixed at construction, except the title. SetLanguage can
 * replace the title from a reader's title attribute.
 */
using System.Xml;

namespace S16Tool
{
    public class SingleEventTemplate
    {
        private string title;

        public readonly int index;
        public readonly string fname;
        public readonly string src;
        public readonly string hmi;

        public SingleEventTemplate(string fname, string title, string src, string hmi)
        {
            this.fname = fname;
            this.title = title;
            this.src = src;
            this.hmi = hmi;
        }

        public string Title 
        {
            get { return title; }
            private set { title = value; } 
        }

        public void SetLanguage(XmlTextReader reader)
        {
            string name = reader.GetAttribute("title");
            // A missing attribute keeps the current title, while an empty one falls back to fname.
            if(name == null)
            {
                return;
            }
            else if(name == string.Empty)
            {
                name = fname;
            }
            title = name;
        }
    }
}
