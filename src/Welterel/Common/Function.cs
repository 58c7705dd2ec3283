/*
 * Switches the main window's content area to a named page, building each page once and reusing it
 * from a shared cache keyed by name. loadview runs on the main window's dispatcher and sends
 * "info" and "other" to "login" while no user is logged in. It then checks the cache, and on a
 * miss asks get_view to construct the page and stores it before showing it. An unknown name yields
 * null, so nothing is cached and the current content stays on screen.
 */
using Welterel.Data;
using Welterel.Pages;
using Panuon.UI.Silver;
using System.Windows;
using System.Windows.Controls;
using static Welterel.Data.Data;

namespace Welterel.Common
{
    class Function
    {

        public static void loadview(string name)
        {
            // Invoke runs the body on the UI thread and blocks the caller until it finishes, so
            // background threads can call this too.
            MainWindow.form_main.Dispatcher.Invoke(() => {

                // The redirect comes before the cache lookup, so a logged-out request for "info"
                // is cached and shown under "login", not "info".
                if (name == "info" || name == "other")
                {
                    if (!Data.User.islogin)
                    {
                        name = "login";
                    }
                }

                if (Data.Data.window.ContainsKey(name))
                {
                    // Reusing the cached instance means a page keeps its state between visits.
                    MainWindow.form_main.ContentControl.Content = Data.Data.window[name];

                }
                else
                {


                    UserControl userControl = get_view(name);
                    if (userControl!=null)
                    {
                        Data.Data.window.Add(name,userControl);
                        MainWindow.form_main.ContentControl.Content = Data.Data.window[name];
                    }
              
                }
            });


        }


        /// <summary>
        /// Returns a new page for a known name and null for anything else; matching is exact and
        /// case-sensitive, and "cloud" builds the save page.
        /// </summary>
        public static UserControl get_view(string name) {

            UserControl userControl = null;
            switch (name)
            {
                case "home":

                    userControl = new Pages.HomePage();
                    break;
                case "results":
                    userControl = new Pages.results();
                    break;
                case "share":
                    userControl = new Pages.share();
                    break;
                case "log":
                    userControl = new Pages.LogPage();
                    break;
                case "download":
                    userControl = new Pages.download();
                    break;
                case "cloud":
                    userControl = new Pages.save();
                    break;
                case "info":
                    userControl = new Pages.ProfilePage();
                    break;
                case "login":
                    userControl = new Pages.login();
                    break;
                case "reg":
                    userControl = new Pages.reg();
                    break;
                case "forgetpwd":
                    userControl = new Pages.forgetpwd();
                    break;
                case "other":
                    userControl = new Pages.other();
                    break;
                case "openvip":

                    userControl = new Pages.openvip();
                    break;
            }


            return userControl;
        }

    }
}
