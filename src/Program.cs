/*
 * Starts the program as a single-instance Windows Forms application. Main extracts the bundled zip
 * library from resources if the file is missing, wires the startup events, builds a sample
 * GameItem tree and creates the main form. It then passes that form to
 * SingleInstanceApplication.Run, which stores it as MainForm and hands the process arguments to
 * the base run loop. A later launch is sent to the running instance, whose StartupNextInstance
 * handler restores and activates the same form, kept in the static mainForm field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;

namespace DSSaveEditor
{
    /// <summary>
    /// Application base that allows one running copy and turns on visual styles. Both settings are
    /// applied in the constructors, so they are in place before any Run call starts the framework.
    /// </summary>
    public class SingleInstanceApplication : WindowsFormsApplicationBase
    {
        /// <summary>
        /// Passes the authentication mode through to the base class, then applies the same defaults
        /// as the parameterless constructor.
        /// </summary>
        public SingleInstanceApplication(Microsoft.VisualBasic.ApplicationServices.AuthenticationMode mode) : base(mode)
        {
            InitializeAppProperties();
        }

        public SingleInstanceApplication()
        {
            InitializeAppProperties();
        }

        /// <summary>
        /// Virtual so a subclass can change the defaults. It is called from both constructors, so
        /// an override runs before the subclass's own constructor body.
        /// </summary>
        protected virtual void InitializeAppProperties()
        {
            this.IsSingleInstance = true;
            this.EnableVisualStyles = true;
        }

        /// <summary>
        /// MainForm has to be assigned before the base run starts, because the framework shows that
        /// form as the application's main window. CommandLineArgs is the base class's view of the
        /// current process arguments.
        /// </summary>
        public virtual void Run(System.Windows.Forms.Form mainForm)
        {
            this.MainForm = mainForm;
            Run(CommandLineArgs);
        }

		/// <summary>
		/// Converts the read-only argument collection to the string array that the base Run
		/// accepts. For example, the arguments "a" and "b" become a two-element array in the same
		/// order.
		/// </summary>
		void Run(System.Collections.ObjectModel.ReadOnlyCollection<string> commandLineArgs) {
			System.Collections.ArrayList al = new System.Collections.ArrayList(commandLineArgs);
			string[] sa = (string[])al.ToArray(typeof(string));
			base.Run(sa);
		}
    }

    /// <summary>
    /// Entry point, plus the static state that the startup event handlers share.
    /// </summary>
    static class Program
    {
        public static string HTACCESS_USER = "";
        public static string HTACCESS_PWD = "";

        /// <summary>
        /// Set in Main before the run loop starts and read by the next-instance handler, so it
        /// refers to the live window whenever a second launch is forwarded.
        /// </summary>
        private static Form mainForm;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The library goes into the executable's folder, where the assembly loader looks for
            // it, whatever the current working directory. An existing file is never overwritten,
            // so a replaced copy on disk stays in use.
            string zipLibrary = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ionic.Zip.dll");
            if (!System.IO.File.Exists(zipLibrary))
            {
                System.IO.File.WriteAllBytes(zipLibrary, ResourceContainer.Resources.Ionic_Zip);
            }

            // Handlers must be attached before Run, because the framework raises these events from
            // inside its run loop.
            SingleInstanceApplication SingleApplication = new SingleInstanceApplication();
            SingleApplication.Startup += new Microsoft.VisualBasic.ApplicationServices.StartupEventHandler(app_Startup);
            SingleApplication.StartupNextInstance += new Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventHandler(OnAppStartupNextInstance);

            // Sample game with one folder, matched by the suffix "*", holding one save file with
            // four cheats. These cover a bounded text code, a list code, a duplicate of the text
            // code with a long description, and a code of type None that carries a comment.
            GameItem debugGame = new GameItem();
            debugGame.Name = "Testing Game";
            debugGame.GameFolders = new List<GameFolder>()
            {
                new GameFolder()
                {
                    Suffix = "*",
                    GameFiles = new List<GameFile>()
                    {
                        new GameFile()
                        {
                            Name = "sav01",
                            FileId = "100",
                            Cheats = new List<CheatItem>()
                            {
                                new CheatItem("101", "Sample Cheat Item", null)
                                {
                                    CheatCodes = new List<CheatCode>()
                                    {
                                        new CheatCode()
                                        {
                                            // Text code limited to the range 100 to 9999999,
                                            // starting at 1000.
                                            Id = "102",
                                            CodeType = CodeType.Text,
                                            MinValue = 100,
                                            MaxValue = 9999999,
                                            DefaultValue = 1000
                                        }
                                    }
                                },
                                new CheatItem("102", "choose pokemon", null)
                                {
                                    CheatCodes = new List<CheatCode>()
                                    {
                                        new CheatCode()
                                        {
                                            // List code shown in 2 columns inside a 350 by 300
                                            // area. The dictionary maps each key to the text shown
                                            // for it, and DefaultValue is given as one of those
                                            // texts.
                                            Id = "103",
                                            ListCols = 2,
                                            ListWidth = 350,
                                            ListHeight = 300,
                                            CodeType=CodeType.List,
                                            ListValues=new Dictionary<string,string>()
                                            {
                                                {"01","Pokemon 1"},{"02","Pokemon 2"},{"03","Pokemon 3"},{"04","Pokemon 4"},{"05","Pokemon 5"},{"06","Pokemon 6"},
                                                {"07","Pokemon 1"},{"08","Pokemon 2"},{"09","Pokemon 3"},{"0A","Pokemon 4"},{"0B","Pokemon 5"},{"0C","Pokemon 6"},
                                                {"0D","Pokemon 1"},{"0E","Pokemon 2"},{"0F","Pokemon 3"},{"10","Pokemon 4"},{"11","Pokemon 5"},{"12","Pokemon 6"},
                                                {"13","Pokemon 1"},{"14","Pokemon 2"},{"15","Pokemon 3"},{"16","Pokemon 4"},{"17","Pokemon 5"},{"18","Pokemon 6"},
                                                {"19","Pokemon 1"},{"1A","Pokemon 2"},{"1B","Pokemon 3"},{"1C","Pokemon 4"},{"1D","Pokemon 5"},{"1E","Pokemon 6"},
                                                {"1F","Pokemon 1"},{"20","Pokemon 2"},{"21","Pokemon 3"},{"22","Pokemon 4"},{"23","Pokemon 5"},{"24","Pokemon 6"},
                                                {"25","Pokemon 1"},{"26","Pokemon 2"},{"27","Pokemon 3"},{"28","Pokemon 4"},{"29","Pokemon 5"},{"2A","Pokemon 6"},
                                                {"2B","Pokemon 1"},{"2C","Pokemon 2"},{"2D","Pokemon 3"},{"2E","Pokemon 4"},{"2F","Pokemon 5"},{"30","Pokemon 6"},
                                                {"31","Pokemon 1"},{"32","Pokemon 2"},{"33","Pokemon 3"},{"34","Pokemon 4"},{"35","Pokemon 5"},{"36","Pokemon 6"},
                                                {"37","Pokemon 1"},{"38","Pokemon 2"},{"39","Pokemon 3"},{"3A","Pokemon 4"},{"3B","Pokemon 5"},{"3C","Pokemon 6"},
                                                {"3D","Pokemon 1"},{"3E","Pokemon 2"},{"3F","Pokemon 3"},{"40","Pokemon 4"},{"41","Pokemon 5"},{"42","Pokemon 6"},
                                                {"43","Pokemon 1"},{"44","Pokemon 2"},{"45","Pokemon 3"},{"46","Pokemon 4"},{"47","Pokemon 5"},{"48","Pokemon 6"},
                                                {"49","Pokemon 1"},{"4a","Pokemon 2"},{"4b","Pokemon 3"},{"4c","Pokemon 4"},{"4d","Pokemon 5"},{"4e","Pokemon 6"},
                                                {"4f","Pokemon 1"},{"50","Pokemon 2"},{"51","Pokemon 3"},{"52","Pokemon 4"},{"53","Pokemon 5"},{"54","Pokemon 6"},
                                                {"55","Pokemon 1"},{"56","Pokemon 2"},{"57","Pokemon 3"},{"58","Pokemon 4"},{"59","Pokemon 5"},{"5a","Pokemon 6"},
                                                {"5b","Pokemon 1"},{"5c","Pokemon 2"},{"5d","Pokemon 3"},{"5e","Pokemon 4"},{"5f","Pokemon 5"},{"60","Pokemon 61"}
                                            },
                                            DefaultValue=@"Pokemon 1"
                                        }
                                    }
                                },                               
                                new CheatItem("101", "Sample Cheat Item with very long text for description very long text for description", null)
                                {
                                    CheatCodes = new List<CheatCode>()
                                    {
                                        new CheatCode()
                                        {
                                            Id = "102",
                                            CodeType = CodeType.Text,
                                            MinValue = 100,
                                            MaxValue = 9999999,
                                            DefaultValue = 1000
                                        }
                                    }
                                },
                                new CheatItem("101", "Sample Cheat Item", "Test comment")
                                {
                                    CheatCodes = new List<CheatCode>()
                                    {
                                        new CheatCode()
                                        {
                                            Id = "103",
                                            CodeType = CodeType.None,
                                            CheatCodeValue = ""
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // mainForm is assigned before Run, so OnAppStartupNextInstance never sees it unset.
            // Run blocks until the application exits.
            mainForm = new SaveBank();
            SingleApplication.Run(mainForm);
        }

        private static void app_Startup(object sender, Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {

        }

        /// <summary>
        /// Runs in the first instance when the program is started again. A minimized window is
        /// restored first, because Activate alone leaves a minimized window minimized.
        /// </summary>
        private static void OnAppStartupNextInstance(object sender, Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs e)
        {
            if (mainForm.WindowState == FormWindowState.Minimized)
                mainForm.WindowState = FormWindowState.Normal;
            mainForm.Activate();
        }
    }
}
