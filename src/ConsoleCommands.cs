using System.Collections.Generic;

/// <summary>
/// A static registry shared by the whole app. Entries stay until removed from Commands.
/// </summary>
public static class ConsoleCommands
{
    public delegate void OptionMenuCallbackGUI(DebugConsole debugConsole, float offset);
    public delegate void Command(string[] Params);

    public static bool DontHideConsole = false;
    public static OptionMenuCallbackGUI consoleOptionsMenuCallbackGUI = null;

    // I know a static list isn't ideal, should be someone elses problem in reality.
    public static List<ConsoleCommand> Commands = new List<ConsoleCommand>();

    /// <summary>
    /// Add a command to the list. use the exact command, and the help you want shown.
    /// </summary>
    /// <param name="CommandText">The actual command, max 20 chars</param>
    /// <param name="HelpText">The help to show for this command, max 66 chars</param>        
    /// <param name="Callback">The function to be called for command. remember to check Length.</param>

    public static void AddCommand(string CommandText, string HelpText, Command Callback)
    {
        // Command texts are not checked for duplicates, so both entries are kept. The length
        // limits in the summary are not enforced here.
        Commands.Add(new ConsoleCommand(CommandText, HelpText, Callback));
    }

    public class ConsoleCommand
    {
        public string CommandText;
        public string HelpText;
        public Command Callback;
        public ConsoleCommand(string CommandText, string HelpText, Command Callback)
        {
            this.CommandText = CommandText;
            this.HelpText = HelpText;
            this.Callback = Callback;
        }
    }
}
