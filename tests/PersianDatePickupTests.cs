/*
 * Tests a Persian date-picker web control: its rendered markup, the embedded resources it serves,
 * its Persian/Gregorian conversion and how it reads posted values. Start builds a temporary web
 * folder holding the test output's DLLs in bin and the example page, then opens an ASP.NET host in
 * a domain of its own. Each test sends requests through Host.Send and checks the text that comes
 * back. The static App is created once, when the class is first used, and the tests share it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Xunit;

// Runs the example page in an ASP.NET host of its own, as the web server would.
public class PersianDatePickupTests
{
    /// <summary>
    /// Root climbs four folders from the test output folder to reach the one holding example/ and
    /// src/.
    /// </summary>
    static readonly string Out = AppDomain.CurrentDomain.BaseDirectory, Root = Out + "/../../../../";
    static readonly Host App = Start();

    static Host Start()
    {
        // A fresh GUID-named folder keeps each run's copies apart from earlier runs.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir + "/bin");
        // The new domain loads assemblies from bin, so the control and the Host type itself must
        // be copied there.
        foreach (string dll in Directory.GetFiles(Out, "*.dll"))
            File.Copy(dll, dir + "/bin/" + Path.GetFileName(dll));
        File.Copy(Root + "example/Default.aspx", dir + "/Default.aspx");
        return (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", dir);
    }

    [Fact]
    public void PageRendersBoxAndIconAndServesTheirResources()
    {
        string page = App.Send("Default.aspx", "");
        Assert.Contains("<div class=\"divcls\"><input", page);
        Assert.Contains("Class=\"imgcls\" /></div>", page);
        // This assumes the page links its resources in the order script, image, stylesheet,
        // matching served[0] to served[2].
        var served = Regex.Matches(page, "WebResource.axd\\?([^\"]+)").Cast<Match>().Select(m => App.Send("WebResource.axd", m.Groups[1].Value)).ToArray();
        Assert.Equal(File.ReadAllText(Root + "src/JsFarsiCalendar.js"), served[0]);
        // The image comes back as text, but the PNG signature bytes still read as "PNG".
        Assert.Contains("PNG", served[1]);
        Assert.Equal(File.ReadAllText(Root + "src/calendar.css"), served[2]);
    }

    [Fact]
    public void ShowPopupOnFocusPutsThePickerCallOnTheBox()
    {
        Assert.Contains("<input onclick=\"displayDatePicker(&#39;Picker&#39;);\"", App.Send("Default.aspx", ""));
    }

    [Fact]
    public void SelectedDateTimeSetFromCodeGivesThePersianDate()
    {
        // 25 March 2023 is day 5 of month 1 of 1402, written without leading zeros;
        // DateTime.MinValue gives an empty string.
        Assert.Equal("1402/1/5", new PersianDatePickup.PersianDatePickup { SelectedDateTime = new DateTime(2023, 3, 25) }.PersianDateString);
        Assert.Equal("", new PersianDatePickup.PersianDatePickup { SelectedDateTime = DateTime.MinValue }.PersianDateString);
    }

    [Theory]
    [InlineData("1402/1/5", "2023-03-25")]
    [InlineData(null, null)]
    [InlineData("1402", null)]
    [InlineData("1402/a/5", null)]
    [InlineData("1402/13/1", null)]
    public void PersianDateStringSetFromCodeGivesTheDate(string persian, string date)
    {
        // A null string, a missing part, a non-numeric part or month 13 each leave
        // SelectedDateTime null.
        Assert.Equal(date, new PersianDatePickup.PersianDatePickup { PersianDateString = persian }.SelectedDateTime?.ToString("yyyy-MM-dd"));
    }

    [Theory]
    [InlineData("1402/1/5", "value=\"1402/1/5\"", "2023-03-25")]
    [InlineData("1402/1/40", "name=\"Picker\"", "none")]
    public void PostbackReadsThePostedDate(string posted, string box, string result)
    {
        // The empty __VIEWSTATE field makes the page treat the request as a postback.
        string page = App.Send("Default.aspx", "", "__VIEWSTATE=&Picker=" + HttpUtility.UrlEncode(posted));
        // Posted again with its view state and no box, as a disabled box is, it keeps the date.
        string again = App.Send("Default.aspx", "", "__VIEWSTATE=" + HttpUtility.UrlEncode(Regex.Match(page, "__VIEWSTATE\" value=\"([^\"]*)").Groups[1].Value));
        foreach (string shown in new[] { page, again })
        {
            // A valid date is written back as the box's value; day 40 leaves no value after the
            // name, and the result reads "none".
            Assert.Contains("type=\"text\" " + box, shown);
            Assert.Contains("<span id=\"Result\">" + result + "</span>", shown);
        }
    }

    [Fact]
    public void ToolboxBitmapIsEmbedded()
    {
        Assert.Contains("PersianDatePickup.ToolboxIcon.bmp", typeof(PersianDatePickup.PersianDatePickup).Assembly.GetManifestResourceNames());
    }
}

// Hands one request to the page host's own domain: a GET, or a form POST when a body is given.
public class Host : MarshalByRefObject
{
    public string Send(string page, string query, string body = null)
    {
        var output = new StringWriter();
        var request = new Request(page, query, body, output);
        HttpRuntime.ProcessRequest(request);
        // The request can end on another thread, so the output is read only after EndOfRequest
        // signals.
        request.Done.WaitOne();
        return output.ToString().TrimStart();
    }

    class Request : SimpleWorkerRequest
    {
        readonly byte[] body;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public Request(string page, string query, string body, TextWriter output) : base(page, query, output)
        {
            // The body is URL-encoded, so ASCII holds every character.
            this.body = body == null ? null : Encoding.ASCII.GetBytes(body);
        }

        public override string GetHttpVerbName() => body == null ? "GET" : "POST";
        public override byte[] GetPreloadedEntityBody() => body;
        /// <summary>
        /// For a POST, the form content type and body length let ASP.NET parse the preloaded body
        /// into the form values.
        /// </summary>
        public override string GetKnownRequestHeader(int index) => body == null ? null :
            index == HeaderContentType ? "application/x-www-form-urlencoded" : index == HeaderContentLength ? body.Length.ToString() : null;
        public override void EndOfRequest() => Done.Set();
    }
}
