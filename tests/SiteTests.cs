// Talks to the site that ../test.sh starts on http://127.0.0.1:8080/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The tests drive an already running site over one shared HttpClient. They check results through
/// the page HTML, the web service's answers and the store's files on disk, so the test process must
/// be able to read the paths the page lists.
/// </summary>
public class SiteTests
{
	static readonly HttpClient m_Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

	static HttpResponseMessage CallService(String method, params String[] nameValues)
	{
		Dictionary<String, String> form = new Dictionary<String, String>();
		// nameValues is read as name, value pairs. An odd count makes nameValues[index + 1] throw,
		// and a repeated name keeps only its last value because the indexer overwrites it.
		for (int index = 0; index < nameValues.Length; index += 2)
		{
			form[nameValues[index]] = nameValues[index + 1];
		}
		// Waiting on .Result returns error statuses such as 500 instead of throwing, so tests can
		// assert on them.
		return (m_Client.PostAsync("DocStore.asmx/" + method, new FormUrlEncodedContent(form)).Result);
	}

	static String GetPage()
	{
		return (m_Client.GetStringAsync("RmhStoreApp.aspx").Result);
	}

	static String StoreFileValue(String page, String fileName)
	{
		// The pattern matches an option value ending in "/" plus the exact file name, and the
		// whole path is returned decoded. Regex.Escape keeps the dot literal. With no match the
		// group's Value is empty, so NotEqual("") checks mean that the file is listed.
		return (WebUtility.HtmlDecode(Regex.Match(page, "<option value=\"([^\"]*/" + Regex.Escape(fileName) + ")\"").Groups[1].Value));
	}

	// Posts the page back as its button would: an uploaded file, a picked store file, or neither.
	static HttpResponseMessage Click(String button, String uploadName, String uploadText, String picked, String email)
	{
		// Each click first GETs the page to copy its underscore-named hidden fields, which a
		// postback must send back.
		String page = GetPage();
		MultipartFormDataContent form = new MultipartFormDataContent();
		// Fields are copied only when their attributes appear in the order name, id, value.
		foreach (Match hidden in Regex.Matches(page, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
		{
			form.Add(new StringContent(hidden.Groups[2].Value), hidden.Groups[1].Value);
		}
		if (picked != null)
		{
			// The posted value is the full path listed in the option, not the bare file name.
			form.Add(new StringContent(StoreFileValue(page, picked)), "StoreFiles");
		}
		if (uploadName != null)
		{
			// The third argument becomes the multipart filename, so it may carry a folder, as in
			// "reports/q3.htm".
			form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(uploadText)), "FileToPublish", uploadName);
		}
		form.Add(new StringContent(email), "UserEmailId");
		// The page sees which button was clicked from the field posted under that button's name.
		form.Add(new StringContent(button), button);
		return (m_Client.PostAsync("RmhStoreApp.aspx", form).Result);
	}

	[Fact]
	public void GetStoreList_AnswersTheConfiguredStore()
	{
		String answer = CallService("GetStoreList").Content.ReadAsStringAsync().Result;
		Assert.Contains("<string>SampleStore</string>", answer);
	}

	[Fact]
	public void FirstLoad_ShowsTheStoreAndItsFiles()
	{
		String page = GetPage();
		Assert.Contains("Using SampleStore", page);
		Assert.NotEqual("", StoreFileValue(page, "welcome.htm"));
		String files = CallService("BrowseStores", "storeName", "SampleStore").Content.ReadAsStringAsync().Result;
		Assert.Contains("/store/welcome.htm</string>", files);
	}

	[Fact]
	public void Publish_UploadedFile_PutsAProtectedCopyInTheStore()
	{
		String page = Click("Publish", "report.htm", "<p>Quarterly secret figures</p>", null, "").Content.ReadAsStringAsync().Result;
		String copy = File.ReadAllText(StoreFileValue(page, "report.rmh"));
		Assert.DoesNotContain("Quarterly secret figures", copy);
		// The copy stores the host the site gave as RMSHost, in plain text, while the uploaded
		// text appears only encrypted.
		Assert.Contains("host=localhost", copy);
		// A client may send the name with its folder: only the file name is kept.
		page = Click("Publish", "reports/q3.htm", "<p>Q3</p>", null, "").Content.ReadAsStringAsync().Result;
		Assert.NotEqual("", StoreFileValue(page, "q3.rmh"));
	}

	[Fact]
	public void PreLicense_UploadedFile_DownloadsACopyLicensedToTheUser()
	{
		HttpResponseMessage download = Click("PreLicense", "memo.htm", "<p>Memo for Ann</p>", null, "ann@example.com");
		String body = download.Content.ReadAsStringAsync().Result;
		Assert.Contains("filename=memo.rmh", download.Content.Headers.ToString());
		Assert.Contains("LICENSE issuer=localhost user=ann@example.com", body);
		Assert.DoesNotContain("Memo for Ann", body);
		// An upload without an extension still downloads as agenda.rmh, because PublishedPath adds
		// the extension.
		download = Click("PreLicense", "agenda", "<p>Agenda</p>", null, "ann@example.com");
		Assert.Contains("filename=agenda.rmh", download.Content.Headers.ToString());
	}

	// A document published without a user, picked as its .rmh copy and pre-licensed: the copy is republished for the user.
	[Fact]
	public void PreLicense_PickedCopy_GrantsTheUser()
	{
		String document = Path.Combine(Path.GetTempPath(), "notes.htm");
		File.WriteAllText(document, "<p>Notes</p>");
		// The service reads the document from a path on disk and publishes it with no user, so the
		// copy has no user line yet.
		Assert.Equal(HttpStatusCode.OK, CallService("PublishDocument", "DocumentPath", document, "storeName", "SampleStore").StatusCode);
		String body = Click("PreLicense", null, null, "notes.rmh", "bob@example.com").Content.ReadAsStringAsync().Result;
		Assert.Contains("LICENSE issuer=localhost user=bob@example.com", body);
		// Newlines on both sides match a whole user line inside the protected copy, which follows
		// the licence line. Grant inserts that line before the final content line.
		Assert.Contains("\nuser=bob@example.com\n", body);
	}

	[Fact]
	public void Page_ShowsItsErrorTexts()
	{
		String noFile = Click("Publish", null, null, null, "").Content.ReadAsStringAsync().Result;
		Assert.Contains("Error: you must enter a file name for publishing.", noFile);
		String noDownload = Click("PreLicense", null, null, null, "ann@example.com").Content.ReadAsStringAsync().Result;
		Assert.Contains("Error: you must enter a file name or select file from library", noDownload);
		// Picking a store file gets past the file check, so the empty email is the error that
		// shows.
		String noEmail = Click("PreLicense", null, null, "welcome.htm", "").Content.ReadAsStringAsync().Result;
		Assert.Contains("Error: you must enter a valid user email Id", noEmail);
	}

	[Fact]
	public void PreLicenseDocument_WithoutEmail_Fails()
	{
		// Called directly with an empty email, the service gives no error text, and the test
		// expects a 500 response.
		HttpResponseMessage answer = CallService("PreLicenseDocument", "PublishedDocName", "welcome.htm", "storeName", "SampleStore", "userEmail", "");
		Assert.Equal(HttpStatusCode.InternalServerError, answer.StatusCode);
	}
}
