/*
 * Command-line entry point that parses switches, then takes one of three paths. It opens a
 * MainForm window, prints help in a newly allocated console, or runs unregistration and
 * registration through a shared COMASMRegister. Handlers attached by EnableVerbose turn each
 * register event into text lines. PrintText sends each line to whichever of the console, the form
 * and an appended log file are enabled. The switch fields are static state read by PrintText, so
 * they must be settled before registration starts.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

namespace COMASMReg
{
    class Program
    {

        /// <summary>
        /// Set by Main's argument loop and cleared again if their console or file cannot be set up,
        /// which quietly drops that output target.
        /// </summary>
        static bool SwitchToUninstall = false;
        static bool SwitchToHelp = false;
        static bool SwitchToTool = false;
        static bool SwitchToConsole = false;
        static bool SwitchToFile = false;
        /// <summary>
        /// Its events are wired once by EnableVerbose at startup, and in tool mode the same
        /// instance is handed to the form.
        /// </summary>
        static COMASMRegister cr = new COMASMRegister();
        /// <summary>
        /// Opened in append mode for /file:; it stays null when the switch is absent or opening
        /// failed, and is closed at the end of Main.
        /// </summary>
        static StreamWriter file = null;
        static MainForm mf = null;

        /// <summary>
        /// Gives the process a console window so that Console writes and ReadKey have somewhere to
        /// go.
        /// </summary>
        [DllImport("kernel32")]
        static extern bool AllocConsole();

        static void Main(string[] args)
        {

            // Handlers are attached before any parsing so that every later register or unregister
            // call produces output.
            EnableVerbose();
            string output = "";

            for (int i=0; i < args.Length; i++)
            {
                // A leading '-' is rewritten to '/', so -u and /u are equal; matching below is
                // case-insensitive through ToLower, and unknown arguments are ignored.
                if (args[i].StartsWith("-", StringComparison.Ordinal))
                {
                    args[i] = "/" + args[i].Remove(0, 1);
                }
                if (args[i].ToLower() == "/u")
                {
                    SwitchToUninstall = true;
                    continue;
                }
                if (args[i].ToLower() == "/uninstall")
                {
                    SwitchToUninstall = true;
                    continue;
                }
                if (args[i].ToLower() == "/?")
                {
                    SwitchToHelp = true;
                    continue;
                }
                if (args[i].ToLower() == "/help")
                {
                    SwitchToHelp = true;
                    continue;
                }
                if (args[i].ToLower() == "/tool")
                {
                    SwitchToTool = true;
                    continue;
                }
                if (args[i].ToLower() == "/t")
                {
                    SwitchToTool = true;
                    continue;
                }
                if (args[i].ToLower() == "/console")
                {
                    SwitchToConsole = true;
                    continue;
                }
                if (args[i].ToLower() == "/c")
                {
                    SwitchToConsole = true;
                    continue;
                }
                // The length check keeps Substring from throwing on short arguments. For example,
                // "/file:log.txt" gives output "log.txt", while a bare "/file:" leaves output
                // empty and does not turn on file logging.
                if ((args[i].Length>=6) && (args[i].Substring(0, 6).ToLower() == "/file:"))
                {
                    output = args[i].Remove(0, 6).ToLower();
                    if (output.Length>0)
                        SwitchToFile = true;
                    continue;
                }
            }

            // Tool mode overrides every other switch and clears them, so output goes only to the
            // form. The path is printed after mf is assigned because PrintText skips the form
            // while mf is null.
            if (SwitchToTool)
            {
                SwitchToFile = false;
                SwitchToConsole = false;
                SwitchToHelp = false;
                SwitchToUninstall = false;

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                mf = new MainForm();
                mf.cr = cr;

                PrintAssemblyPath();

                // Blocks until the form closes; Main itself runs no registration in this mode.
                Application.Run(mf);
            } else
            
            if (SwitchToHelp)
            {
                try
                {
                    AllocConsole();
                    Console.WriteLine("COMASMReg Help");
                    Console.WriteLine("");
                    Console.WriteLine("/? or /help           Show help");
                    Console.WriteLine("/t or /tool           Open install dialog window");
                    Console.WriteLine("/c or /console        Install Dlls and show results to console window");
                    Console.WriteLine("/file:[\"filename\"]    Install Dlls and write results to secified file");
                    Console.WriteLine("/u or /uninstall      Uninstall Dlls");
                    // Waits for a key so the newly allocated console stays open while the help is
                    // read.
                    Console.ReadKey();
                }
                catch
                {
                    SwitchToHelp = false;
                }
            } else
            {
                if (SwitchToConsole)
                {
                    try
                    {
                        AllocConsole();
                    }
                    catch
                    {
                        SwitchToConsole = false;
                    }
                }

                if (SwitchToFile)
                {
                    try
                    {
                        // Appends to an existing file. If the path cannot be opened, file logging
                        // is dropped and the run continues with any other targets.
                        file = new StreamWriter(output, true);
                    } catch
                    {
                        file = null;
                        SwitchToFile = false;
                    }
                    
                }

                // Printed only after the console and file are prepared, so the line reaches them.
                PrintAssemblyPath();
                
                if (SwitchToUninstall)
                {
                    cr.UnRegisterAll();
                } else
                {
                    // A plain install unregisters before registering again. Return values are
                    // discarded, and results reach the user only through the events.
                    cr.UnRegisterAll();
                    cr.RegisterAll();
                }
                
                if (SwitchToConsole)
                {
                    // Holds the console open so the results can be read before the process exits.
                    Console.ReadKey();
                }
            }
            
            // Reached in every mode, but file can only be non-null after the registration branch.
            if (file!=null)
            {
                file.Flush();
                file.Close();
            }
        }

        private static void EnableVerbose()
        {
            cr.OnRegistrationStart += new COMASMRegister.RegistrationEventHandler(OnRegistrationStart);
            cr.OnRegistrationSucessfull += new COMASMRegister.RegistrationEventHandler(OnRegistrationSucessfull);
            cr.OnRegistrationFail += new COMASMRegister.RegistrationEventHandler(OnRegistrationFail);

            cr.OnUnRegistrationStart += new COMASMRegister.RegistrationEventHandler(OnUnRegistrationStart);
            cr.OnUnRegistrationSucessfull += new COMASMRegister.RegistrationEventHandler(OnUnRegistrationSucessfull);
            cr.OnUnRegistrationFail += new COMASMRegister.RegistrationEventHandler(OnUnRegistrationFail);
        }

        private static void PrintAssemblyPath()
        {
            PrintText("AsseblyPath: " + cr.AssemblyPath);
            PrintText("");
        }

        /// <summary>
        /// Writes one line to each enabled target and flushes the file after every line, so the log
        /// keeps what was written even if a later step fails.
        /// </summary>
        private static void PrintText(string Value)
        {
            if (SwitchToConsole)
                Console.WriteLine(Value);
            if (SwitchToTool && (mf!=null))
                mf.PrintText(Value);
            if (SwitchToFile && file!=null)
            {
                file.WriteLine(Value);
                file.Flush();
            }
        }

        /// <summary>
        /// Start handlers print only the status line because ResultText is empty for them; the
        /// success and fail handlers add ResultText as a second line.
        /// </summary>
        private static void OnRegistrationStart(object sender, COMASMRegister.RegistrationEventArgs e)
        {
            PrintText(e.libraryName + ": Registration Start...");
        }

        private static void OnRegistrationSucessfull(object sender, COMASMRegister.RegistrationEventArgs e)
        {
            PrintText(e.libraryName + ": Registration Sucessfull");
            PrintText(e.ResultText);
        }

        private static void OnRegistrationFail(object sender, COMASMRegister.RegistrationEventArgs e)
        {
            PrintText(e.libraryName + ": Registration Fail!");
            PrintText(e.ResultText);
        }

        private static void OnUnRegistrationStart(object sender, COMASMRegister.RegistrationEventArgs e)
        {
            PrintText(e.libraryName + ": Unregistration Start...");
        }

        private static void OnUnRegistrationSucessfull(object sender, COMASMRegister.RegistrationEventArgs e)
        {
            PrintText(e.libraryName + ": Unregistration Sucessfull");
            PrintText(e.ResultText);
        }

        private static void OnUnRegistrationFail(object sender, COMASMRegister.RegistrationEventArgs e)
        {
            PrintText(e.libraryName + ": Unregistration Fail!");
            PrintText(e.ResultText);
        }
    }
}
