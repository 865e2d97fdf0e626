/*
 * Declares the main editor window. It holds a device connection, the current and expanded game, an
 * ordered game collection, server version text and two delegate slots, and it changes its creation
 * parameters. The constructor body is empty.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Windows.Forms.VisualStyles;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DSSaveEditor
{
    public class SaveBank : System.Windows.Forms.Form
    {
        private const string VERSION_CHECK_URL = @"http://download.norberen.example/3dssb/version.txt";
        private const string GAMELIST_VERSION_CHECK_URL = @"http://www.norberen.example/savebank/update/version.txt";
        private DSCommunicator.DSCommunicator m_device;
        private GameItem m_currentGame;
        private GameItem m_expandedGame;
        private delegate void ShowGameDelegate();
        /// <summary>
        /// The optional parameter lets callers omit the game item, in which case it defaults to
        /// null.
        /// </summary>
        private delegate void ShowGamesListDelegate(GameItem item = null);
        private ShowGameDelegate ShowGameFunc;
        private ShowGamesListDelegate ShowGamesListFunc;
        /// <summary>
        /// Keeps games in insertion order while still allowing lookup by key.
        /// </summary>
        private OrderedDictionary m_games = new OrderedDictionary();
        private string m_ServerFWVerInfo;

        protected override CreateParams CreateParams
        {
            get 
            {
        // The style bit is ORed into the base value, so the extended styles from the base class
        // are kept.
        CreateParams cp = base.CreateParams;
            cp.ExStyle |= 0x02000000;	// WS_EX_COMPOSITED
            return cp;
            }
        }

        public SaveBank()
        {
        }
    }
}
