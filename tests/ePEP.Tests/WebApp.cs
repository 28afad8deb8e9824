/*
 * Starts the web app through run.sh in a child process and drives it over HTTP. WebApp picks three
 * consecutive free loopback ports, passes the first one, the mode and the user through environment
 * variables, and waits for the server to announce its address; Dispose sends SIGTERM and waits.
 * xUnit shares one instance across every test class in the "web" collection. Browser keeps cookies
 * and the last page read. Post and Upload rebuild the form from that page's HTML, apply the given
 * changes, set the event fields and post back to the page's own URL, and Read then stores either
 * the new HTML or a download.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace ePEP.Tests
{
    /// <summary>
    /// The web app in offline mode, started as the README starts it (run.sh serve offline) on free
    /// ports, for the tests of the "web" collection; stopped when they are done.
    /// </summary>
    public class WebApp : IDisposable
    {
        /// <summary>
        /// Three levels above the test binaries; run.sh is started there and the online database is
        /// copied from below it.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
        readonly Process _server;
        public readonly string Url;

        public WebApp() : this("offline", null)
        {
        }

        /// <summary>Online: the SQL Server stand-in on the given database, jsmith signed in.</summary>
        protected WebApp(string mode, string onlineDatabase)
        {
            int port = FreePorts();
            var start = new ProcessStartInfo("bash", "run.sh serve " + mode) { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["EPEP_PORT"] = port.ToString();
            start.EnvironmentVariables["EPEP_USER"] = "jsmith";
            if (onlineDatabase != null)
                start.EnvironmentVariables["EPEP_ONLINE_DB"] = onlineDatabase;
            // Standard output is redirected so the constructor can watch for the start-up line.
            _server = Process.Start(start);
            string line;
            while ((line = _server.StandardOutput.ReadLine()) != null && !line.Contains(" at http://"))
            {
            }
            Assert.True(line != null, "the app did not start");
            // The URL uses the same port that was passed in EPEP_PORT.
            Url = "http://127.0.0.1:" + port + "/";
        }

        /// <summary>A port with the two after it (SQL Server stand-in, fastcgi) free too.</summary>
        static int FreePorts()
        {
            // Random.Next excludes its upper bound, so candidates run from 20000 to 39999. Port,
            // port+1 and port+2 must all bind; any SocketException starts over with a new number.
            for (var random = new Random(); ; )
            {
                int port = random.Next(20000, 40000);
                try
                {
                    var listeners = Enumerable.Range(port, 3).Select(p => new TcpListener(IPAddress.Loopback, p)).ToList();
                    listeners.ForEach(l => l.Start());
                    listeners.ForEach(l => l.Stop());
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }

        public void Dispose()
        {
            // The signal goes to the bash process started above; the server is then given up to 20
            // seconds to exit.
            Process.Start("kill", "-TERM " + _server.Id).WaitForExit();
            _server.WaitForExit(20000);
        }
    }

    /// <summary>
    /// Binds the "web" name to the WebApp fixture: xUnit creates it before the first test of the
    /// collection and disposes it after the last.
    /// </summary>
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebApp>
    {
    }

    /// <summary>
    /// One browser session: gets pages and posts their own form fields back as a browser does
    /// (__EVENTTARGET names the control that posts, __EVENTARGUMENT its argument).
    /// </summary>
    public sealed class Browser
    {
        readonly HttpClient _http;
        public string Html { get; private set; }
        public Uri Url { get; private set; }
        public byte[] File { get; private set; }
        public string FileName { get; private set; }

        public Browser(WebApp app)
        {
            // Each Browser has its own cookie container, so each one is a separate session on the
            // same server.
            _http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(app.Url) };
        }

        public Browser Get(string path)
        {
            return Read(_http.GetAsync(path).Result);
        }

        /// <summary>Posts the page's form with the given fields changed ("name", value, ...). Encoded here, as
        /// Mono's FormUrlEncodedContent refuses a value over 64 KB, which a page's view state can pass.</summary>
        public Browser Post(string target, string argument = "", params string[] changes)
        {
            // The post goes to Url, the address of the last page read, as a browser posts a form
            // back to its own page.
            string body = string.Join("&", Form(target, argument, changes).Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
            return Read(_http.PostAsync(Url, new StringContent(body, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result);
        }

        public Browser Upload(string target, string fileField, string fileName, byte[] content)
        {
            var form = new MultipartFormDataContent();
            // An upload posts the page's current fields with the argument "UPLOAD" and the file
            // under fileField.
            foreach (var field in Form(target, "UPLOAD", new string[0]))
                form.Add(new StringContent(field.Value), field.Key);
            form.Add(new ByteArrayContent(content), fileField, fileName);
            return Read(_http.PostAsync(Url, form).Result);
        }

        /// <summary>
        /// The changes are name/value pairs: every existing field of that name is removed, then the
        /// new value is added unless it is null. For example, ("chkPumps", "C") ticks a box and
        /// ("x", null) drops field x. The event fields are replaced last, so the target and
        /// argument always win.
        /// </summary>
        List<KeyValuePair<string, string>> Form(string target, string argument, string[] changes)
        {
            var fields = Fields();
            for (int i = 0; i < changes.Length; i += 2)
            {
                fields.RemoveAll(f => f.Key == changes[i]);
                if (changes[i + 1] != null)
                    fields.Add(new KeyValuePair<string, string>(changes[i], changes[i + 1]));
            }
            fields.RemoveAll(f => f.Key == "__EVENTTARGET" || f.Key == "__EVENTARGUMENT");
            fields.Add(new KeyValuePair<string, string>("__EVENTTARGET", target));
            fields.Add(new KeyValuePair<string, string>("__EVENTARGUMENT", argument));
            return fields;
        }

        /// <summary>The form fields the page would post as it stands: inputs, checked boxes, selected options.</summary>
        public List<KeyValuePair<string, string>> Fields()
        {
            var fields = new List<KeyValuePair<string, string>>();
            // Inputs without a name, disabled ones and buttons or file pickers are left out.
            // Unchecked boxes and radios post nothing, and a checked box without a value posts
            // "on", as a browser does.
            foreach (Match input in Regex.Matches(Html, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
            {
                string type = Attribute(input.Value, "type") ?? "text", name = Attribute(input.Value, "name");
                if (name == null || type == "submit" || type == "button" || type == "image" || type == "file" || Attribute(input.Value, "disabled") != null)
                    continue;
                if ((type == "checkbox" || type == "radio") && Attribute(input.Value, "checked") == null)
                    continue;
                fields.Add(new KeyValuePair<string, string>(name, Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "")));
            }
            // Only options marked selected are posted, so a select with no such option contributes
            // nothing.
            foreach (Match select in Regex.Matches(Html, @"<select\b[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attribute(select.Value, "name");
                foreach (Match option in Regex.Matches(select.Groups[1].Value, @"<option\b[^>]*>", RegexOptions.IgnoreCase))
                    if (name != null && Attribute(option.Value, "selected") != null)
                        fields.Add(new KeyValuePair<string, string>(name, Attribute(option.Value, "value") ?? ""));
            }
            foreach (Match area in Regex.Matches(Html, @"<textarea\b[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                fields.Add(new KeyValuePair<string, string>(Attribute(area.Value, "name"), WebUtility.HtmlDecode(area.Groups[1].Value)));
            return fields;
        }

        public string Field(string name)
        {
            // Returns null when the page has no such field, which lets tests check that an editor
            // has closed.
            return Fields().Where(f => f.Key == name).Select(f => f.Value).FirstOrDefault();
        }

        /// <summary>The page's text, tags removed.</summary>
        public string Text
        {
            // Script and style blocks are removed with their content, and other tags become a
            // space so words on either side do not join; entities are decoded last.
            get { return WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, @"<(script|style)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]*>", " ")); }
        }

        static string Attribute(string tag, string name)
        {
            // The name must follow whitespace and end at whitespace, / or >, so "value" does not
            // match "values". The value may be double-quoted, single-quoted or bare. A bare
            // attribute such as checked matches with no group, giving "" rather than null, so it
            // still counts as present.
            Match m = Regex.Match(tag, @"\s" + name + @"(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?(?=[\s/>])", RegexOptions.IgnoreCase);
            if (!m.Success)
                return null;
            return WebUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
        }

        Browser Read(HttpResponseMessage response)
        {
            // RequestUri is the address of the final request after any redirect the handler
            // followed, so Url tracks the page actually shown.
            Url = response.RequestMessage.RequestUri;
            var disposition = response.Content.Headers.ContentDisposition;
            // A download is recognised by either the typed header or the raw one. Html is left as
            // the previous page, so posts after a download still use that page's form.
            if (disposition != null || response.Headers.TryGetValues("content-disposition", out _))
            {
                File = response.Content.ReadAsByteArrayAsync().Result;
                FileName = disposition != null ? disposition.FileName : null;
                return this;
            }
            Html = response.Content.ReadAsStringAsync().Result;
            // A failure status or Mono's error page fails the test, with the page's text in the
            // message.
            Assert.True(response.IsSuccessStatusCode && !Html.Contains("Powered by Mono"), "HTTP " + (int)response.StatusCode + ": " + Text);
            return this;
        }
    }
}
