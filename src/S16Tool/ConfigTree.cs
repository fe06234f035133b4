/*
 * Holds one configuration's name, date, version and customer id, all fixed at construction,
 * together with the function blocks added to it one at a time. Blocks keep the order in which
 * AddFunction received them.
 */
namespace S16Tool {
    using System;
    using System.Collections.Generic;

    public sealed class ConfigTree : Node
    {
        private readonly string itsConfigName;
        private readonly DateTime itsConfigDate;
        private readonly string itsConfigVersion;
        private readonly string itsCustomerId;
        private readonly List<FunctionBlock> itsFunctions = new List<FunctionBlock>();

        public ConfigTree(string name, DateTime date, string version, string customerId)
        {
            itsConfigName = name;
            itsConfigDate = date;
            itsConfigVersion = version;
            itsCustomerId = customerId;
        }

        public string ConfigName
        {
            get { return itsConfigName; }
        }

        public DateTime ConfigDate
        {
            get { return itsConfigDate; }
        }

        public string ConfigVersion
        {
            get { return itsConfigVersion; }
        }

        public string CustomerId
        {
            get { return itsCustomerId; }
        }

        public FunctionBlock[] Functions
        {
            // Hands out a copy, so changing the returned array leaves the tree's own list as it
            // was.
            get { return itsFunctions.ToArray(); }
        }

        public void AddFunction(FunctionBlock function)
        {
            // Appends whatever it is given, including null or a block already present, without any
            // check.
            itsFunctions.Add(function);
        }
    }
}
