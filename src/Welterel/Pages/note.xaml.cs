/*
 * Hosts an embedded web browser that navigates to a fixed notes page as soon as the window is
 * built, with script error dialogs turned off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welterel.Data;
using Panuon.UI.Silver;

namespace Welterel.Pages
{
    public partial class note : Window
    {

        public note()
        {
            // InitializeComponent has to run first, because c_webBrowser exists only after the
            // XAML is loaded.
            this.InitializeComponent();
            this.c_webBrowser.ScriptErrorsSuppressed = true;
            this.c_webBrowser.Url = new Uri("http://notes.example/note.html");
        }

        private System.Net.WebClient wb = new System.Net.WebClient();

        public static string qq = "";

        public static bool isload = true;

        public static bool isbind = false;
    }
}
