/*
 * Keeps entered commands in order and moves a cursor back and forth through them. Adding a command
 * parks the cursor one past the newest entry, so browsing starts from the latest command.
 */
using System.Collections.Generic;

namespace S16Tool
{
    public class CommandHistory
    {
        // Private fields --------------------------------------------------------------
        private readonly List<string> commands;
        private int commandIndex;

        // Methods ---------------------------------------------------------------------
        public CommandHistory()
        {
            commands = new List<string>();
            commandIndex = 0;
        }

        public void Add(string command)
        {
            commands.Add(command);
            // A cursor at Count means the next Previous steps back onto the newest command.
            commandIndex = commands.Count;
        }

        public string Previous 
        {
            get
            {
                if (commands.Count == 0)
                {
                    return string.Empty;
                }
                // At the oldest entry, Previous keeps returning that entry instead of moving
                // further.
                if (commandIndex == 0) 
                {
                    return commands[0];
                }
                commandIndex--;
                return commands[commandIndex];
            }
        }

        public string Next
        {
            get
            {
                if (commands.Count == 0 || commandIndex + 1 > commands.Count)
                {
                    return string.Empty;
                }
                commandIndex++;
                // Stepping onto Count yields an empty string. For example, with 2 commands and the
                // cursor at 1, Next moves to 2 and returns empty, and a further Next is refused by
                // the check above without moving.
                return (commandIndex == commands.Count) 
                    ? string.Empty
                    : commands[commandIndex];
            }
        }
    }
}
