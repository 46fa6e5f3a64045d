/*
 * Hosts a WebView2 browser that guides the user from a start page to a download site, then cancels
 * the download and copies its URL to the clipboard before closing. The constructor fetches a list
 * of start links synchronously. The Loaded handler builds the WebView2 environment, wires the
 * event handlers, injects a click-reporting script and navigates to the first link. The
 * navigation, web-message and download handlers share the isProcessingDownload and
 * blockedNavigation flags to decide when the loading panel shows or hides. Three one-shot flags
 * make each guide message appear at most once.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Input;
using Microsoft.Web.WebView2.Core;

namespace CinemaOnline
{
    public partial class Selectfilm : Window
    {
        /// <summary>
        /// Holds the non-empty lines of the fetched settings text; only the first entry is used, as
        /// the start page.
        /// </summary>
        private string[] browserLinks;
        /// <summary>
        /// Holds the host of the start page; NavigationCompleted compares against it to tell
        /// whether the user has moved to another site.
        /// </summary>
        private string initialDomain;
        /// <summary>
        /// Each guide-message flag is set once and never reset, so each message appears at most
        /// once per window.
        /// </summary>
        private bool firstMessageShown = false;
        private bool secondMessageShown = false;
        private bool thirdMessageShown = false;
        /// <summary>
        /// Set when a download-like link is clicked or a download starts, so the loading panel
        /// stays up through the navigation that follows.
        /// </summary>
        private bool isProcessingDownload = false;
        /// <summary>
        /// True while the latest NavigationStarting was cancelled for a blocked host, so
        /// NavigationCompleted leaves the panel and guide state untouched.
        /// </summary>
        private bool blockedNavigation = false;

        public Selectfilm(string dummy)
        {
            InitializeComponent();

            this.Loaded += Selectfilm_Loaded;

            try
            {
                // The download runs synchronously before the window shows. Any failure leaves an
                // empty list, which the Loaded handler treats as a configuration error.
                using (WebClient client = new WebClient())
                {
                    string content = client.DownloadString("https://settings-host.example/App/Settings/Browser.txt");
                    // Splitting on both CR and LF with RemoveEmptyEntries handles either
                    // line-ending style; for example, "a\r\nb" becomes two entries, "a" and "b".
                    browserLinks = content.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch
            {
                browserLinks = new string[0];
            }
        }

        private async void Selectfilm_Loaded(object sender, RoutedEventArgs e)
        {
            // Browser profile data for this view is kept in a folder named webcache.
            var env = await CoreWebView2Environment.CreateAsync(null, "webcache", null);
            await web.EnsureCoreWebView2Async(env);

            web.CoreWebView2.Settings.UserAgent = "CinemaOnlineAppDesktop/1.0 (Windows)";
            web.CoreWebView2.Settings.IsZoomControlEnabled = false;
            web.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            web.CoreWebView2.Settings.AreDevToolsEnabled = false;

            // The handlers are attached before the first navigation is started at the end of this
            // method, so the first page's events are handled too.
            web.CoreWebView2.DownloadStarting += CoreWebView2_DownloadStarting;
            web.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
            web.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
            web.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
            web.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;

            // The script runs in every new document. It hides scrollbars, reports each clicked
            // link's href to the host as a link_clicked: message, and turns target=_blank links
            // into same-window navigation. Passing true registers the listener in the capture
            // phase.
            await web.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(@"
                document.documentElement.style.overflow='hidden';
                document.body.style.overflow='hidden';
                document.addEventListener('click', function(evt) {
                    var link = evt.target.closest('a');
                    if (link && link.href) {
                        window.chrome.webview.postMessage('link_clicked:' + link.href);
                    }
                    if (link && link.target === '_blank') {
                        evt.preventDefault();
                        window.location.href = link.href;
                    }
                }, true);
            ");

            // With no start link, the window shows an error and closes instead of navigating.
            if (browserLinks.Length == 0)
            {
                ShowMessage("خطا: لینک ویدیو در فایل پیکربندی یافت نشد.", "Cinema Online");
                Close();
                return;
            }

            string firstLink = browserLinks[0].Trim();
            // The first link's host becomes the reference domain that decides between the second
            // and third guide messages.
            initialDomain = new Uri(firstLink).Host;
            web.Source = new Uri(firstLink);
        }

        private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            string msg = e.TryGetWebMessageAsString();
            if (msg.StartsWith("link_clicked:"))
            {
                // The URL is lowercased so the substring tests ignore case; for example, a link
                // ending in /Movie.MKV matches .mkv.
                string url = msg.Substring("link_clicked:".Length).ToLower();
                // A match only shows the loading panel early; the download itself is intercepted
                // later in DownloadStarting.
                if (url.Contains(".mp4") || url.Contains(".mkv") || url.Contains(".avi") ||
                    url.Contains("download") || url.Contains("/dl/") || url.Contains("/file/") ||
                    url.Contains(".zip") || url.Contains(".rar"))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        LoadingPanel.Visibility = Visibility.Visible;
                        isProcessingDownload = true;
                    });
                }
            }
        }

        private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // بررسی دامنه های سایت های غیرفعال (پخش آنلاین)
            try
            {
                // Hosts are tested with Contains, so subdomains such as m.youtube.com are blocked
                // as well.
                Uri uri = new Uri(e.Uri);
                string host = uri.Host.ToLower();

                if (host.Contains("aparat.com") ||
                    host.Contains("namasha.com") ||
                    host.Contains("filimo.com") ||
                    host.Contains("youtube.com") ||
                    host.Contains("youtu.be"))
                {
                    blockedNavigation = true;
                    e.Cancel = true;

                    string message = "سایت هایی مانند اپارات و فیلیمو و نماشا و یوتیوب و.. سایت دانلود فیلم نیستند و صرفا پخش انلاین دارند\n\nشما باید وارد سایتی شوید که دکمه ی دانلود اون فیلم یا سریال را داشته باشد";
                    ShowMessage(message, "خطا");

                    // بازگشت به مرحله قبلی
                    if (web.CoreWebView2.CanGoBack)
                    {
                        web.CoreWebView2.GoBack();
                    }

                    return;
                }
                else
                {
                    blockedNavigation = false;
                }
            }
            catch
            {
                // در صورت خطا در تجزیه URL، ادامه می‌دهیم
            }

            // Other navigations show the loading panel, unless a download is being processed.
            if (!isProcessingDownload)
            {
                LoadingPanel.Visibility = Visibility.Visible;
            }
        }

        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // When the latest start was blocked, this completion is ignored, leaving the panel and
            // the guide messages unchanged.
            if (blockedNavigation)
            {
                return;
            }

            // A failed navigation while a download is being processed keeps the panel visible and
            // the flag set.
            if (isProcessingDownload && !e.IsSuccess)
            {
                return;
            }

            isProcessingDownload = false;
            LoadingPanel.Visibility = Visibility.Hidden;

            try
            {
                string currentUrl = web.Source?.ToString() ?? "";
                if (string.IsNullOrEmpty(currentUrl)) return;

                Uri uri = new Uri(currentUrl);
                string host = uri.Host;

                // The guide advances in a fixed way. The first completed page shows step one, a
                // later page on the start host shows step two once, and a page on any other host
                // shows step three once. For example, the start page, then a search result on the
                // same host, then a download site gives messages one, two and three in turn.
                if (!firstMessageShown)
                {
                    firstMessageShown = true;
                    // BeginInvoke queues the modal message box so it opens after this handler
                    // returns, rather than blocking inside it.
                    this.Dispatcher.BeginInvoke(new Action(() => { ShowFirstMessage(); }));
                }
                else if (!secondMessageShown && host == initialDomain)
                {
                    secondMessageShown = true;
                    this.Dispatcher.BeginInvoke(new Action(() => { ShowSecondMessage(); }));
                }
                else if (!thirdMessageShown && host != initialDomain)
                {
                    thirdMessageShown = true;
                    this.Dispatcher.BeginInvoke(new Action(() => { ShowThirdMessage(); }));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// All messages use a right-aligned, right-to-left reading layout with a single OK button.
        /// </summary>
        private void ShowMessage(string text, string title)
        {
            MessageBox.Show(
                text,
                title,
                MessageBoxButton.OK,
                MessageBoxImage.Information,
                MessageBoxResult.OK,
                MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
        }

        private void ShowFirstMessage()
        {
            string message = "مرحله اول:\n نام فیلم یا سریالی که میخوای با دوستات ببینی رو سرچ کن\nمثال: دانلود قسمت 1 فصل 2 برکینگ بد" +
                             "\n\n\nمرحله دوم:\n بعدش وارد سایتی بشو که دکمه ی دانلود اون فیلم رو داشته باشه" +
                             "\nسایت هایی مانند آپارات و فیلیمو و.. که فقط پخش آنلاین دارند برای سینماآنلاین غیرقابل استفاده هستند";
            ShowMessage(message, "راهنمای مرحله اول و دوم");
        }

        private void ShowSecondMessage()
        {
            string message = "مرحله دوم:\n حالا وارد سایتی شوید که دکمه ی دانلود اون فیلم یا سریال رو داشته باشه" +
                             "\n\nسایت هایی مانند آپارات و فیلیمو و.. که فقط پخش آنلاین دارند برای سینماآنلاین غیرقابل استفاده هستند";
            ShowMessage(message, "مرحله دوم | ورود به سایت دانلود");
        }

        private void ShowThirdMessage()
        {
            string message = "مرحله سوم:\n حالا توی این سایت دنبال دکمه ی دانلود بگرد و روی دکمه دانلود کلیک کن" +
                             "\n\nپس از اینکه یبار کلیک کردی 10 الی 30 ثانیه صبر کن تا سینما آنلاین اون فیلم رو شناسایی کنه" +
                             "\nترجیحا کیفیت 480 انتخاب کنید";
            ShowMessage(message, "راهنمای مرحله سوم");
        }

        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Marking the request handled suppresses a new window, and the requested URL loads in
            // this same view instead.
            e.Handled = true;
            web.Source = new Uri(e.Uri);
        }

        private void CoreWebView2_DownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs e)
        {
            // Cancelling stops the file from being saved; only its URL is kept.
            e.Cancel = true;
            isProcessingDownload = true;

            // The clipboard write and message box run in a queued UI-thread callback, and the
            // window closes after the user dismisses the message. Any exception, such as the
            // clipboard being unavailable, is swallowed, and the window then stays open.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Clipboard.SetText(e.DownloadOperation.Uri);

                    string message = "فیلم با موفقیت انتخاب شد\n\nلینک دانلود در کیبورد شما کپی شد" +
                                     "\n\nدر برنامه روی [انتخاب فیلم] و سپس [وارد کردن لینک فیلم] کلیک کنید و با کلیدهای Ctrl + V لینک را پیست کنید.";
                    ShowMessage(message, "فیلم شناسایی و انتخاب شد");

                    this.Close();
                }
                catch
                {
                }
            }));
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 steps back one page, but only once the WebView2 core exists and has history.
            if (e.Key == Key.F1 && web.CoreWebView2 != null && web.CoreWebView2.CanGoBack)
            {
                web.CoreWebView2.GoBack();
            }
        }
    }
}
