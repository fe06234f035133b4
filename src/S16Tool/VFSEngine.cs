using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UserRequests;
using System.Windows.Forms;
using System.IO;

namespace S16Tool
{
    public class VFSEngine
    {
        private const string READ_COMMAND = "read";
        private const string GET_COMMAND = "get";
        private const string WRITE_COMMAND = "write";
        private const string ECHO_COMMAND = "echo";
        private const string HELP_COMMAND = "help";
    
        /// <summary>
        /// The only command accepted without being split or looked up in the dictionary.
        /// </summary>
        private const string GET_PLUGINS = "*";

        private readonly string[] validSimpleCommands = new[] { GET_PLUGINS };

        private readonly RequestController itsRequestController;
        private readonly Dictionary<string, ExecuteCommandD> commands = new Dictionary<string, ExecuteCommandD>();

        public const string SEPARATOR = @"://";

        /// <summary>
        /// Each handler returns true once a request is scheduled and puts any message in error;
        /// Help returns false so that its text comes back through error.
        /// </summary>
        private delegate bool ExecuteCommandD(string[] args, out string error);

        public VFSEngine(RequestController requestController)
        {
            itsRequestController = requestController;

            commands.Add(READ_COMMAND, ExecuteReadCommand);
            commands.Add(GET_COMMAND, ExecuteGetCommand);
            commands.Add(WRITE_COMMAND, ExecuteWriteCommand);
            commands.Add(ECHO_COMMAND, ExecuteEchoCommand);
            commands.Add(HELP_COMMAND, Help);
        }

        public static string CheckAndCreateVfsPath(string router, string target)
        {
            if (router == string.Empty)
            {
                throw new VfsException(Strings.T("VFS router cannot be empty"));
            }

            if (target == string.Empty)
            {
                throw new VfsException(Strings.T("VFS target cannot be empty"));
            }

            return router + SEPARATOR + target;
        }

        public bool ExecuteCommand(string command, out string error)
        {
            if (validSimpleCommands.Contains(command))
            {
                itsRequestController.ScheduleRequest(new ManualReadVfs(command));

                error = string.Empty;
                return true;
            }

            var commandPieces = command.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);
            if (commandPieces.Length == 0)
            {
                error = "Invalid command";
                return false;
            }

            ExecuteCommandD executeCommand;
            if (!commands.TryGetValue(commandPieces[0], out executeCommand))
            {
                error = string.Format("Command not found: \"{0}\"", commandPieces[0]);
                return false;
            }

            var args = new string[commandPieces.Length - 1];
            Array.Copy(commandPieces, 1, args, 0, args.Length);

            try
            {
                return executeCommand(args, out error);
            }
            catch (VfsException exc)
            {
                error = exc.Message;
                return false;
            }
            catch (IOException exc)
            {
                error = exc.Message;
                return false;
            }
        }

        private bool ExecuteGetCommand(string[] args, out string error)
        {
            var pieces = GetCommandPieces(args);
            itsRequestController.ScheduleRequest(new ManualGetVfsFile(pieces[0], pieces[1]));

            error = string.Empty;
            return true;
        }

        private bool ExecuteReadCommand(string[] args, out string error)
        {
            var pieces = GetCommandPieces(args);

            itsRequestController.ScheduleRequest(new ManualReadVfsTextFile(pieces[0], pieces[1]));
            error = string.Empty;
            return true;
        }

        private bool ExecuteWriteCommand(string[] args, out string error)
        {
            var pieces = GetCommandPieces(args);

            // Shows a modal file dialog on the calling thread before anything is scheduled, and
            // the whole file becomes the content to write.
            var content = GetFileFromDialog();
            itsRequestController.ScheduleRequest(new WriteVfsFile(pieces[0], pieces[1], content));
            error = string.Empty;
            return true;
        }

        private bool ExecuteEchoCommand(string[] args, out string error)
        {
            // The last argument is the path and everything before it is the text, so at least two
            // arguments are needed.
            if (args.Length < 2)
            {
                throw new VfsException(string.Format("Invalid argument format \"{0}\". The required sytnax: echo \"<text>\" <router>://<target>", string.Join(" ", args)));
            }

            var pathPieces = args[args.Length - 1].Split(new[] {SEPARATOR}, StringSplitOptions.RemoveEmptyEntries);
            if (pathPieces.Length != 2)
            {
                throw new VfsException("Invalid VFS router or target");
            }
            
            var text = new string[args.Length - 1];
            Array.Copy(args, 0, text, 0, text.Length);
            var convertedText = string.Join(" ", text);
            if (convertedText.Length < 2 || !convertedText.StartsWith("\"") || !convertedText.EndsWith("\""))
            {
                throw new VfsException("Missing text in quotations");
            }
            convertedText = convertedText.Remove(0, 1);
            convertedText = convertedText.Remove(convertedText.Length - 1, 1);

            // A terminating zero byte is added after the UTF-8 text.
            var textBytes = Encoding.UTF8.GetBytes(convertedText + "\0");
            itsRequestController.ScheduleRequest(new WriteVfsFile(pathPieces[0], pathPieces[1], textBytes));

            error = string.Empty;
            return true;
        }

        /// <summary>
        /// Returns false so that the caller shows the list through the error text; any arguments
        /// are ignored.
        /// </summary>
        private bool Help(string[] args, out string error)
        {
            error = string.Format(
                "Available commands: \n  {0}  get installed VFS plug-ins"
                + "\n  {1}  copy the specified file to the hard drive"
                + "\n  {2}  write the specified UTF-8 text file to the console output"
                + "\n  {3}  write the selected file to the given path"
                + "\n  {4}  write the given text to the given path"
                , GET_PLUGINS.PadRight(8, ' ')
                , GET_COMMAND.PadRight(8, ' ')
                , READ_COMMAND.PadRight(8, ' ')
                , WRITE_COMMAND.PadRight(8, ' ')
                , ECHO_COMMAND.PadRight(8, ' '));

            return false;
        }

        private byte[] GetFileFromDialog()
        {
            string fileToOpen;
            using (var fileDialog = new OpenFileDialog())
            {
                fileDialog.Title = "Please select a file";
                fileDialog.Multiselect = false;

                if (fileDialog.ShowDialog() != DialogResult.OK)
                {
                    throw new FileNotFoundException("No file selected");
                }

                fileToOpen = fileDialog.FileName;
            }

            byte[] content;
            using (var fileStream = File.OpenRead(fileToOpen))
            {
                content = new byte[fileStream.Length];
                fileStream.Read(content, 0, content.Length);
            }

            return content;
        }

        private string[] GetCommandPieces(string[] args)
        {
            if (args.Length != 1)
            {
                throw new VfsException(string.Format("Invalid argument \"{0}\"", string.Join(" ", args)));
            }

            var pathPieces = args[0].Split(new[] {SEPARATOR}, StringSplitOptions.RemoveEmptyEntries);
            if (pathPieces.Length != 2)
            {
                throw new VfsException("Invalid VFS router or target");
            }
            return pathPieces;
        }
    }
}
