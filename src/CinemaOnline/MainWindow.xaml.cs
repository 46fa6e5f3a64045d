/*
 * Hosts the app's web pages in a WebView2 control and wraps them in a fixed-size desktop window.
 * The constructor checks the version and creates a desktop shortcut. Once loaded, the window
 * fetches a link list, sets up the browser and opens the login page. Each navigation shows a
 * loading panel and hides the popup. When a navigation completes, the window title and size change
 * to match the page, and a short one-shot timer decides whether to show the popup again.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;


namespace CinemaOnline
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reset at every navigation start and incremented by the resource events; nothing in this
        /// class reads them.
        /// </summary>
        private int totalRequests = 0;
        private int totalResponses = 0;
        private BackPopup popup;
        /// <summary>
        /// Compared with the integer the server returns in CheckUpdate; any difference, higher or
        /// lower, counts as outdated.
        /// </summary>
        private int AppVersion = 1;
        /// <summary>
        /// Used as a one-shot delay: started when a navigation completes and stopped inside its own
        /// tick.
        /// </summary>
        private DispatcherTimer popupTimer;
        /// <summary>
        /// Stays null if the download in MainWindow_Loaded fails, which makes new-window requests
        /// do nothing.
        /// </summary>
        private string[] browserLinks;

        public MainWindow()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            // Runs synchronously in the constructor, so the network call blocks until it answers
            // or fails, before the window loads.
            CheckUpdate();
            CreateShortcut();
        }

        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
       

            double screenHeight = SystemParameters.PrimaryScreenHeight;
            // For example, a 1080-pixel screen gives Height 972 and Width about 483.
            double aspectRatio = 0.4968944099378882;
            Height = screenHeight * 0.9;   // 90درصد ارتفاع صفحه نمایشگر
            Width = Height * aspectRatio;  //  بر اساس ارتفاع بالا عرض بر اساس ارتفاع 

            // Passes null as the browser folder so the installed WebView2 runtime is used, and
            // "webcache" as the user data folder that holds the browser profile.
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, "webcache", null);
            // CoreWebView2 is null until this completes, so every setting and event hookup below
            // must follow it.
            await web.EnsureCoreWebView2Async(environment);

            // Created and shown only after the WebView2 is ready; the navigation and timer
            // handlers assume popup is not null.
            popup = new BackPopup(this);
            popup.Show();

            popupTimer = new DispatcherTimer();
            popupTimer.Interval = TimeSpan.FromMilliseconds(700);
            popupTimer.Tick += PopupTimer_Tick;

            try
            {
                using (WebClient client = new WebClient())
                {
                    string content = await client.DownloadStringTaskAsync("https://app-site.example/App/Settings/Browser.txt");
                    // Splitting on both characters with RemoveEmptyEntries copes with CRLF
                    // endings: "a\r\nb" gives ["a","b"] rather than an empty middle entry.
                    browserLinks = content.Split(new[] {'\n','\r'},StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch
            {
            }

            web.CoreWebView2.Settings.UserAgent = "CinemaOnlineAppDesktop/1.0 (Windows)";
            web.CoreWebView2.Settings.IsZoomControlEnabled = false;
            web.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            web.CoreWebView2.Settings.AreDevToolsEnabled = false;

            web.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
            web.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
            web.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;

            // Without this filter, WebResourceRequested would never fire; "*" with All matches
            // every request.
            web.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
            web.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;
            web.CoreWebView2.WebResourceResponseReceived += CoreWebView2_WebResourceResponseReceived;

            // Hides scrollbars on each new document before page scripts run; NavigationCompleted
            // applies it again once the body exists.
            await web.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("document.documentElement.style.overflow='hidden';document.body.style.overflow='hidden';");
            web.Source = new Uri("https://web.app-site.example/login.php");
        }

        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Marking the request handled stops WebView2 from opening its own window; the
            // requested address is ignored and the first downloaded link opens in Selectfilm
            // instead.
            e.Handled = true;

            if (browserLinks == null || browserLinks.Length == 0)
                return;

            string browserLink = browserLinks[0].Trim();
            if (!string.IsNullOrEmpty(browserLink))
            {
                Selectfilm sf = new Selectfilm(browserLink);
                sf.Show();
            }
        }


        private void CheckUpdate()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    string onlineVersion = client.DownloadString("https://app-site.example/App/Settings/versionwindows.txt").Trim();

                    int onlineInt;
                    // A reply that is not an integer is thrown into the catch below, so it is
                    // reported the same way as a connection failure.
                    if (!int.TryParse(onlineVersion, out onlineInt))
                        throw new Exception();

                    if (onlineInt != AppVersion)
                    {
                        MessageBoxResult result = MessageBox.Show("نسخه جدید سینما آنلاین برای پلتفرم ویندوز منتشر شده است\n\nاین ورژن منسوخ شده و باید از سایت سینما آنلاین آخرین ورژن برنامه را دانلود و نصب و جایگزین کنید!\n\n\nآدرس سایت : app-site.example", "Update", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                       
                        if (result == MessageBoxResult.OK)
                        {
                            // UseShellExecute is required to open an address in the default
                            // browser instead of trying to run it as a program.
                            Process.Start(new ProcessStartInfo("https://app-site.example") { UseShellExecute = true });
                            Application.Current.Shutdown();
                        }

                    }
                }
            }
            catch
            {
                // Any failure (network, parse or the browser launch above) ends here and shows an
                // error before the application shuts down.
                MessageBoxResult result = MessageBox.Show("متاسفانه به سرور برنامه متصل نشدید\n\nاین مشکل یا بخاطر اینترنت شما یا بخاطر وضعیت سرور های برنامه یا بخاطر وضعیت اینترنت کشور میتواند باشد\n\n\n- اینترنت خود را خاموش روشن کنید\n- برنامه را بسته و مجدد باز کنید\n-چند دقیقه یا چند ساعت دیگر تلاش کنید", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                if (result == MessageBoxResult.OK)
                {
                    Application.Current.Shutdown();
                }

                
            }
        }


    
        private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            totalRequests = 0;
            totalResponses = 0;


            // Hiding the popup and stopping the timer here means a pending tick from the previous
            // page cannot show the popup during the new load.
            popup.Hide();
            popupTimer.Stop();

            LoadingPanel.Visibility = Visibility.Visible;
            web.Visibility = Visibility.Hidden;
            LoadingText.Text = "LOADING";
                      
        }

        private void CreateShortcut()
        {
            // An existing shortcut with this name is left untouched, so the shortcut is only
            // created once per desktop.
            string shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),"CinemaOnline.lnk");
            if (File.Exists(shortcutPath))
                return;

            // Late-bound COM through dynamic; the calls below resolve at run time against the
            // WScript.Shell object.
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            dynamic shortcut = shell.CreateShortcut(shortcutPath);

            shortcut.TargetPath = Process.GetCurrentProcess().MainModule.FileName;
            shortcut.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The ",0" suffix selects the first icon embedded in the executable.
            shortcut.IconLocation = shortcut.TargetPath + ",0";
            shortcut.Save();
        }

        private void CoreWebView2_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {           
            totalRequests++;
        }

        private void CoreWebView2_WebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            totalResponses++;
        }
        // اتمام لود صفحه
        private async void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {

            // اسم صفحات و تغییر دادن عرض بر اساس صفحات
            string path = new Uri(web.Source.ToString()).AbsolutePath.ToLower();          
            if (path.EndsWith("/login.php")|| path.EndsWith("/register.php")) { Title = "Cinema Online | Account"; }
            else if (path.EndsWith("/home.php")) { Title = "Cinema Online | Menu"; }
            else if (path.EndsWith("/friends.php")) { Title = "Cinema Online | Friends"; }
            else if (path.EndsWith("/chatroom.php")) { Title = "Cinema Online | Chat Room"; }
            else if (path.EndsWith("/joinroom.php") || path.EndsWith("/invite.php")) { Title = "Cinema Online | Join Room"; }            
            else if (path.EndsWith("/createroom.php")) { Title = "Cinema Online | Create Room"; }
            else if (path.EndsWith("/sub.php")) { Title = "Cinema Online | Sub"; }
            else if (path.EndsWith("/loadingroom.php")) { Title = "Cinema Online | Loading Room"; }
            else if (path.EndsWith("/room.php")) { Title = "Cinema Online | Room"; }
            
            else { Title = "Cinema Online"; }
            
            // Only the room page makes the window resizable; F1 in Window_KeyDown sets NoResize
            // again. Join and loading pages use 80% of the screen width, for example 1920 gives
            // 1536 by about 860. All other pages use 70% of the screen height with half that
            // width, for example 1080 gives 756 by 378.
            if (path.EndsWith("/room.php")) { ResizeMode = ResizeMode.CanResize; WindowState = WindowState.Maximized; }
            else if (path.EndsWith("/joinroom.php")) { WindowState = WindowState.Normal; Width = SystemParameters.PrimaryScreenWidth * 0.80; Height = Width * 0.56; }
            else if (path.EndsWith("/loadingroom.php")) { WindowState = WindowState.Normal; Width = SystemParameters.PrimaryScreenWidth * 0.80; Height = Width * 0.56; }
            else { WindowState = WindowState.Normal; double h = SystemParameters.PrimaryScreenHeight * 0.7; Height = h; Width = h * 0.5; }
            

            web.Visibility = Visibility.Visible;
            LoadingPanel.Visibility = Visibility.Collapsed;
          
            // The popup check runs 700 ms after the page appears, not immediately.
            popupTimer.Start();

            await web.CoreWebView2.ExecuteScriptAsync("document.documentElement.style.overflow='hidden';document.body.style.overflow='hidden';");
        }


        private void PopupTimer_Tick(object sender, EventArgs e)
        {
            popupTimer.Stop();

            string path = new Uri(web.Source.ToString()).AbsolutePath.ToLower();

            // The leading slash keeps other pages apart: "/loadingroom.php" ends with "room.php"
            // but not "/room.php", so the popup still shows there.
            if (path.EndsWith("/login.php") ||
                path.EndsWith("/register.php") ||
                path.EndsWith("/home.php") ||
                path.EndsWith("/room.php"))
            { popup.Hide(); return; }

            popup.Show();
        }


        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // The null check is needed because the Uri constructor below needs a source address.
            if (e.Key == Key.F1 && web.Source != null)
            {
                string path = new Uri(web.Source.ToString()).AbsolutePath.ToLower();

                // F1 goes to the home page when the popup is visible or when the current page is
                // the room page; in all other cases it does nothing.
                if (popup != null && popup.Visibility == Visibility.Visible)
                {
                    web.Source = new Uri("https://web.app-site.example/home.php");
                    popup.Hide();
                    this.ResizeMode = ResizeMode.NoResize;
                }
                else if (path.EndsWith("/room.php"))
                {
                    web.Source = new Uri("https://web.app-site.example/home.php");
                    this.ResizeMode = ResizeMode.NoResize;
                }
            }
        }
    }
}
