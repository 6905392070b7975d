/*
 * Runs end-to-end HTTP tests against the running site. The Site fixture finds the repository root,
 * deletes the database file, launches start.sh on port 8090 and waits until the root URL answers.
 * Tests then drive the site through cookie-holding clients: Send returns the path where redirects
 * ended plus the body, As logs a client in, and Add posts a bill with an anti-forgery token taken
 * from the Zone1 page. Every test shares one Site, so the database persists between tests and each
 * test uses its own bill numbers.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace SiteTests
{
    public class Site : IDisposable         // starts the site the README's way on a fresh database
    {
        Process server;

        public Site()
        {
            var root = AppContext.BaseDirectory;
            // Walks up from the test binaries' folder; if no ancestor holds start.sh,
            // GetDirectoryName ends at null and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "start.sh")))
            {
                root = Path.GetDirectoryName(root);
            }
            // File.Delete does nothing when the file is absent, so a first run also starts empty.
            File.Delete(Path.Combine(root, "src/MvcApplication1/App_Data/Database.db"));
            server = Process.Start(new ProcessStartInfo("bash", "start.sh 8090") { WorkingDirectory = root });
            // Polls once a second; the filter swallows a failed request only before the ten-minute
            // deadline and while the server runs, otherwise the exception leaves the constructor
            // and the fixture fails.
            for (var until = DateTime.Now.AddMinutes(10); ; Thread.Sleep(1000))
            {
                try
                {
                    new HttpClient().GetStringAsync(Tests.Url).Wait();
                    return;
                }
                catch (Exception) when (DateTime.Now < until && !server.HasExited)
                {
                }
            }
        }

        /// <summary>
        /// Kill(true) ends the whole process tree, including whatever start.sh launched.
        /// </summary>
        public void Dispose() => server.Kill(true);
    }

    /// <summary>
    /// IClassFixture builds one Site for the whole class, so all tests hit the same server and
    /// database.
    /// </summary>
    public class Tests : IClassFixture<Site>
    {
        public const string Url = "http://127.0.0.1:8090";

        /// <summary>
        /// A fresh cookie container per client keeps each session apart; follow=false lets a caller
        /// see the response before any redirect.
        /// </summary>
        static HttpClient Browser(bool follow = true) => new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = follow }) { BaseAddress = new Uri(Url) };

        static (string Path, string Page) Send(HttpClient client, string path, string form = null)     // GET, or POST of a form
        {
            var response = form == null ? client.GetAsync(path).Result : client.PostAsync(path, new StringContent(form, null, "application/x-www-form-urlencoded")).Result;
            // RequestMessage is the last request sent, so Path is where the redirects ended.
            return (response.RequestMessage.RequestUri.AbsolutePath, response.Content.ReadAsStringAsync().Result);
        }

        static HttpClient As(string name, string password)
        {
            var client = Browser();
            // The login response is ignored; the session cookie stays in the client's container.
            Send(client, "/Home/LoginOK", $"name={name}&password={password}");
            return client;
        }

        /// <summary>
        /// The lazy match takes the first value attribute after the first "Token"; escaping keeps
        /// +, / and = intact in the form body, and a page without the field yields an empty token.
        /// </summary>
        static string Token(string page) => "__RequestVerificationToken=" + Uri.EscapeDataString(Regex.Match(page, "Token.+?value=\"([^\"]+)").Groups[1].Value);     // the page's anti-forgery field

        static void Add(HttpClient admin, int billNo, string shop, int? small, int large, string date)
        {
            // The token comes from a fresh GET of Zone1 on the same session; a null small
            // interpolates as an empty value.
            Send(admin, "/Home/AddRecord", $"{Token(Send(admin, "/Home/Zone1").Page)}&billNo={billNo}&orderNo=O{billNo}&shopName={shop}&small={small}&large={large}&zone=Zone+-+1&date={date}");
        }

        /// <summary>
        /// Reads the first "Total: " figure; a page without one makes double.Parse throw.
        /// </summary>
        static double Total(string page) => double.Parse(Regex.Match(page, "Total: ([0-9.]+)").Groups[1].Value);

        [Fact]
        public void StartShowsTheLoginForm()
        {
            Assert.Contains("action=\"/Home/LoginOK\"", Send(Browser(), "/").Page);
        }

        [Theory]
        [InlineData("ak", "ak123", "/Home/Welcome")]
        [InlineData("user", "user123", "/Home/Search")]
        [InlineData("ak", "wrong", "/Home/Login")]
        public void LoginLandsByUser(string name, string password, string landing)
        {
            Assert.Equal(landing, Send(Browser(), "/Home/LoginOK", $"name={name}&password={password}").Path);
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var user = As("user", "user123");
            Send(user, "/Home/Logout");
            Assert.Equal("/Home/Login", Send(user, "/Home/Search").Path);
        }

        [Fact]
        public void LoadOpensTheChosenZone()
        {
            var (path, page) = Send(As("ak", "ak123"), "/Home/Load", "zone=Zone+-+3");
            Assert.Equal("/Home/Zone3", path);
            Assert.Contains("name=\"zone\" value=\"Zone - 3\"", page);
        }

        [Fact]
        public void AddedBillShowsInAllOrdersWithTotal()
        {
            var admin = As("ak", "ak123");
            var before = Total(Send(admin, "/Home/AllOrders").Page);
            Add(admin, 201, "Corner", 2, 1, "01/01/2026");
            Add(admin, 202, "Blank", null, 1, "01/01/2026");        // no small count, so no amount
            var page = Send(admin, "/Home/AllOrders").Page;
            // Amounts seen in these tests are 520 per small and 720 per large, so 2 × 520 + 720 =
            // 1760.
            Assert.Contains("<td>Corner</td><td>2</td><td>1</td><td>1760</td>", page);
            // Compared with the earlier total because other tests add bills to the shared
            // database.
            Assert.Equal(before + 1760, Total(page));
        }

        [Fact]
        public void ValidateBillNoAnswersTakenOrEmpty()
        {
            var admin = As("ak", "ak123");
            Add(admin, 301, "Kiosk", 1, 0, "01/01/2026");
            // "true" means the number is taken or empty, "false" that it is free.
            Assert.Equal("true", Send(admin, "/Home/ValidateBillNo?checkBillNo=301").Page);
            Assert.Equal("false", Send(admin, "/Home/ValidateBillNo?checkBillNo=302").Page);
            Assert.Equal("true", Send(admin, "/Home/ValidateBillNo?checkBillNo=").Page);
        }

        [Fact]
        public void UpdateRecordRecountsAndRedates()
        {
            var admin = As("ak", "ak123");
            Add(admin, 401, "Depot", 2, 1, "01/01/2026");
            var edit = Send(admin, "/Home/EditRecord?billNo=401").Page;
            Assert.Contains("name=\"small\" type=\"number\" value=\"2\"", edit);
            // Shop, zone and date are not posted; the page must keep the shop and zone, recompute
            // 520 + 720 = 1240 and stamp today's date.
            var page = Send(admin, "/Home/UpdateRecord", $"{Token(edit)}&billNo=401&orderNo=O401&small=1&large=1").Page;
            var today = DateTime.Now.ToString("dd/MM/yyyy");
            Assert.Contains($"<td>Depot</td><td>1</td><td>1</td><td>1240</td><td>Zone - 1</td><td>{today}</td>", page);
        }

        [Fact]
        public void DeleteRecordRemovesTheBill()
        {
            var admin = As("ak", "ak123");
            Add(admin, 501, "Stall", 1, 0, "01/01/2026");
            // This GET must leave the row, as the next assertion checks; only the POST with a
            // token removes it.
            Send(admin, "/Home/DeleteRecord?billNo=501");       // a plain GET, as from a link
            var page = Send(admin, "/Home/AllOrders").Page;
            Assert.Contains("<td>501</td>", page);
            Assert.DoesNotContain("<td>501</td>", Send(admin, "/Home/DeleteRecord", $"{Token(page)}&billNo=501").Page);
        }

        [Fact]
        public void SearchFindsByShopDateAndBillNo()
        {
            var admin = As("ak", "ak123");
            // "+" encodes a space; both bills share one date, so the date search totals 520 + 720
            // = 1240.
            Add(admin, 601, "Alpha+Traders", 1, 0, "07/07/2031");
            Add(admin, 602, "Beta+Stores", 0, 1, "07/07/2031");
            var user = As("user", "user123");
            var byShop = Send(user, "/Home/SearchByName?searchRec=Traders").Page;
            Assert.Contains("<td>601</td>", byShop);
            Assert.Equal(520, Total(byShop));
            Assert.Equal(1240, Total(Send(user, "/Home/SearchByName?searchRec=07/07/2031").Page));
            var byBill = Send(user, "/Home/SearchOrderNo?searchRec=602").Page;
            Assert.Contains("<td>602</td>", byBill);
            Assert.Equal(720, Total(byBill));
            // A non-numeric bill number must not produce the error page.
            Assert.DoesNotContain("<h2>Error</h2>", Send(user, "/Home/SearchOrderNo?searchRec=x").Page);
        }

        [Fact]
        public void OnlyTheAdminOpensAdminPages()
        {
            var user = As("user", "user123");
            // A logged-in non-admin is sent to Restricted, an anonymous client to Login.
            Assert.Equal("/Home/Restricted", Send(user, "/Home/AllOrders").Path);
            Assert.Equal("/Home/Restricted", Send(user, "/Home/Zone1").Path);
            Assert.Contains("<h2>Contact Us</h2>", Send(user, "/Home/ContactUs").Page);
            Assert.Equal("/Home/Login", Send(Browser(), "/Home/AllOrders").Path);
            var stranger = Browser(false);      // a failed login, not sent on to Login
            Send(stranger, "/Home/LoginOK", "name=ak&password=wrong");
            // The failed login must not leave a session that can open Search.
            Assert.DoesNotContain("<h2>Search</h2>", Send(stranger, "/Home/Search").Page);
        }
    }
}
