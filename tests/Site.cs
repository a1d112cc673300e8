/*
 * Acts as a minimal browser for the tests. One HttpClient with a cookie container keeps the log-in
 * session, and every request goes through Send, which stores the final Url and Html and throws on
 * a non-200 status. Fields rebuilds the last page's form from Html by regex. Click, Select and
 * PostBack add a button name or the WebForms event fields, and Post sends the result to the form's
 * action resolved against Url. Each call works on whatever page the previous call loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace CalmeTix.Tests
{
    /// <summary>
    /// A browser for the started site (start.sh): keeps the log-in cookie, reads the WebForms form of the
    /// last page and posts it back as a button click, a tree click or a list change.
    /// </summary>
    public class Site
    {
        public const string Root = "http://127.0.0.1:8080/";
        /// <summary>
        /// Seeded from the low 24 bits of the tick count so codes differ between runs. A seed of
        /// 0x123456 (1193046) makes the first code prefix + 1193047. Interlocked keeps codes
        /// distinct across tests running in parallel.
        /// </summary>
        private static int unique = Environment.TickCount & 0xffffff;
        /// <summary>
        /// The handler follows redirects by default, so Url ends on the final page.
        /// </summary>
        private readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public string Html { get; private set; }
        public Uri Url { get; private set; }

        /// <summary>A code no other test uses, for the rows a test adds.</summary>
        public static string NewCode(string prefix)
        {
            return prefix + System.Threading.Interlocked.Increment(ref unique);
        }

        /// <summary>
        /// Returns the Site even when log-in fails; callers tell success from Url ending in
        /// Default.aspx or failure from Alerts.
        /// </summary>
        public static Site LogIn(string code = "admin", string password = "admin")
        {
            Site site = new Site();
            site.Get("Login/Index11.aspx");
            site.Click("Btn_Log", "User_Name", code, "User_Pass", password);
            return site;
        }

        public string Get(string path)
        {
            // Paths resolve against the current page, or against Root before any request, so
            // "Login/Index11.aspx" lands under Root and "/x" at the site root.
            return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(Url ?? new Uri(Root), path)));
        }

        /// <summary>Posts the page's form with its button clicked; nameValues change fields first.</summary>
        public string Click(string button, params string[] nameValues)
        {
            Dictionary<string, string> fields = Fields(nameValues);
            // WebForms raises a button's click when its name is among the posted fields; the value
            // itself is irrelevant.
            fields[button] = "x";
            return Post(fields);
        }

        /// <summary>Clicks the node of a tree whose text contains nodeText.</summary>
        public string Select(string tree, string nodeText, params string[] nameValues)
        {
            foreach (Match m in Regex.Matches(Html, "<a href=\"([^\"]*)\">([^<]*)</a>"))
            {
                // Hrefs are HTML-decoded first because the __doPostBack quotes may be
                // entity-encoded.
                Match target = Regex.Match(WebUtility.HtmlDecode(m.Groups[1].Value), "__doPostBack\\('([^']*)','([^']*)'\\)");
                // Only links posting back to this tree count, and nodeText is a substring test, so
                // the first matching node wins.
                if (target.Success && target.Groups[1].Value == tree && WebUtility.HtmlDecode(m.Groups[2].Value).Contains(nodeText))
                {
                    return PostBack(tree, target.Groups[2].Value, nameValues);
                }
            }
            // The page is included in the message so a missing node shows what was loaded.
            throw new InvalidOperationException("no node " + nodeText + " in " + tree + ":\n" + Html);
        }

        /// <summary>Posts back as a control with AutoPostBack would, e.g. a changed list.</summary>
        public string PostBack(string target, string argument, params string[] nameValues)
        {
            Dictionary<string, string> fields = Fields(nameValues);
            // These hidden fields tell WebForms which control raised the postback; they override
            // any values read from the page.
            fields["__EVENTTARGET"] = target;
            fields["__EVENTARGUMENT"] = argument;
            return Post(fields);
        }

        /// <summary>The messages that the code-behinds alert: Alert_GoURL's and the startup scripts'.</summary>
        public List<string> Alerts
        {
            // Matches both alert ("...") with a space and <script>alert('...'). Only one group
            // succeeds per hit and the other is empty, so concatenating gives the message, in page
            // order.
            get { return Regex.Matches(Html, "alert \\(\"([^\"]*)\"\\)|<script>alert\\('([^']*)'\\)").Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value).ToList(); }
        }

        /// <summary>Follows the window.location.href that Alert_GoURL writes.</summary>
        public string FollowScript()
        {
            // With no redirect script the match is empty and Get("") reloads the current Url.
            return Get(Regex.Match(Html, "window.location.href=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>The fields the form would post: inputs, checked boxes, selected options, text areas.</summary>
        public Dictionary<string, string> Fields(params string[] nameValues)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string type = Attribute(m.Value, "type") ?? "text";
                string name = Attribute(m.Value, "name");
                // Type defaults to text. Submits, buttons, files and unchecked boxes or radios are
                // left out, as a browser would. "checked" is a substring test on the whole tag.
                if (name == null || type == "submit" || type == "button" || type == "file"
                    || ((type == "checkbox" || type == "radio") && !m.Value.Contains("checked")))
                    continue;
                // A checked box without a value posts "on".
                fields[name] = Attribute(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match m in Regex.Matches(Html, "<select[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // The first option marked selected is posted, else the first option; a select with
                // no options adds nothing.
                Match option = Regex.Match(m.Groups[1].Value, "<option[^>]*selected[^>]*>");
                if (!option.Success)
                    option = Regex.Match(m.Groups[1].Value, "<option[^>]*>");
                if (option.Success)
                    fields[Attribute(m.Value, "name")] = Attribute(option.Value, "value");
            }
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            {
                fields[Attribute(m.Value, "name")] = WebUtility.HtmlDecode(m.Groups[1].Value);
            }
            // Overrides are applied last, so they beat page values; an odd trailing name is
            // ignored, so ("A","1","B") sets only A.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
            {
                fields[nameValues[i]] = nameValues[i + 1];
            }
            return fields;
        }

        public string Post(Dictionary<string, string> fields, HttpContent content = null)
        {
            // An empty or missing action posts back to the current Url.
            string action = WebUtility.HtmlDecode(Attribute(Regex.Match(Html, "<form[^>]*>").Value, "action") ?? "");
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(Url, action));
            // When content is given, it replaces the form body and fields go unused.
            request.Content = content ?? new FormUrlEncodedContent(fields);
            return Send(request);
        }

        private string Send(HttpRequestMessage request)
        {
            HttpResponseMessage response = http.SendAsync(request).Result;
            // RequestUri here is the URI after redirects, so Url shows where the handler ended.
            Url = response.RequestMessage.RequestUri;
            // Html is stored before the status check, so the exception carries the body and later
            // reads see the error page.
            Html = response.Content.ReadAsStringAsync().Result;
            if (response.StatusCode != HttpStatusCode.OK)
                throw new InvalidOperationException(Url + ": " + (int)response.StatusCode + "\n" + Html);
            return Html;
        }

        private static string Attribute(string tag, string name)
        {
            // Requires whitespace before the name, so "name" does not match inside "data-name".
            // Only quoted values are found, and unquoted ones give null.
            Match m = Regex.Match(tag, "\\s" + name + "=(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }
    }
}
