using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace RMSSDKSamples
{
	/// <summary>
	/// Page that publishes an uploaded or listed file to the first configured store and downloads a
	/// prelicensed copy of it.
	/// </summary>
	public class RmhWeb : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button PreLicense;
		protected System.Web.UI.WebControls.Label Label5;
		
		protected System.Web.UI.WebControls.Label Label8;
		protected System.Web.UI.WebControls.Button Publish;
		protected System.Web.UI.HtmlControls.HtmlInputFile FileToPublish;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox StoreName;
		protected string SelectedStore;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.LinkButton Help;
		/// <summary>
		/// This is a plain local instance created in InitializeComponent, so its calls run
		/// in-process.
		/// </summary>
		protected DocStore rmhStore;
		protected System.Web.UI.HtmlControls.HtmlGenericControl Iframe1;
		protected System.Web.UI.WebControls.ListBox StoreFiles;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.HtmlControls.HtmlGenericControl Span1;
		protected System.Web.UI.WebControls.TextBox UserEmailId;
			
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				// Only the first request fills the list. Postbacks rely on view state to keep it.
				SelectedStore = rmhStore.GetStoreList()[0];
				String[] StoreList = rmhStore.BrowseStores(SelectedStore);			
				this.StoreName.Text = "Using " + SelectedStore;
				this.StoreFiles.DataSource = StoreList;
				this.StoreFiles.DataBind();	
				// Application state is shared by every session, not kept per user.
				Application["SelectedStore"] = SelectedStore;
				Span1.InnerHtml = "";
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run first, because it creates rmhStore and attaches Page_Load.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}		
		
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.rmhStore = new DocStore();
			this.Publish.Click += new System.EventHandler(this.Publish_Click);
			this.PreLicense.Click += new System.EventHandler(this.PreLicense_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		
		//This method uploads the file to the tmp directory
		private String UploadFile()
		{
			String fileName = null;
			String fileToSave = null;
			
			// Check the posted file is not null
			if (FileToPublish.PostedFile != null)
			{
				try 
				{
					// Extract only the filename from the path of the file. Note: The paramter may or may not contain the full path. (May have only a filename.)
					if(FileToPublish.Value.LastIndexOfAny(new char[] {'\\', '/'}) != -1)
						fileName = FileToPublish.Value.Substring(FileToPublish.Value.LastIndexOfAny(new char[] {'\\', '/'})+1);
					else
						fileName = FileToPublish.Value;
							
					// If the directory does not exist, create it.
					if(!System.IO.Directory.Exists("c:\\Temp"))
						System.IO.Directory.CreateDirectory("c:\\Temp");
						
					// Only the last path segment is kept. For example, "C:\docs\a.doc" is saved as
					// "c:\temp\a.doc", and a later upload with the same name replaces it.
					fileToSave = "c:\\temp\\"+fileName;
					//Save the file to the specified location.
					FileToPublish.PostedFile.SaveAs (fileToSave);
					return fileToSave;
				}
				catch (Exception eDoc) 
				{
					Span1.InnerHtml = "Error saving file <b>" + fileToSave + "</b><br>" +eDoc.ToString();
				}
			}
			// This returns null when no file was posted or the save failed. Callers then skip
			// publishing and leave the error in Span1.
			return null;			
		}
		
		protected void Publish_Click(object sender, System.EventArgs e)
		{
			//First, must upload the file to the server to use it in the upcoming procedure                    
			String filepath = null;
			Span1.InnerHtml = "";		
			// A newly chosen file takes precedence over a selection in the list.
			if( FileToPublish.Value != null && FileToPublish.Value.Length > 0)
			{  
				filepath = UploadFile();
			}
			else if( StoreFiles.SelectedItem != null && StoreFiles.SelectedItem.Value != null && StoreFiles.SelectedItem.Value.Length > 0)
			{
				filepath = StoreFiles.SelectedItem.Value;
			}
			else
			{
				Span1.InnerHtml = "Error: you must enter a file name for publishing.";
				return;
			}
			if(filepath != null)
			{
				//Publish the file to the selected store
				SelectedStore = rmhStore.GetStoreList()[0];
				// The list is rebound after publishing so that it shows the store's current
				// contents.
				rmhStore.PublishDocument(filepath, SelectedStore);
				String[] StoreList = rmhStore.BrowseStores(SelectedStore);		
				StoreFiles.DataSource = StoreList;
				this.StoreFiles.DataBind();	
			}
		}	
		
		protected void PreLicense_Click(object sender, System.EventArgs e)
		{
			Span1.InnerHtml = "";
			//First, must get the file from the server for publishing;                    
			String filepath = null;
			if( FileToPublish.Value != null && FileToPublish.Value.Length > 0)
			{  
				filepath = UploadFile();
			}
			else if( StoreFiles.SelectedItem != null && StoreFiles.SelectedItem.Value != null && StoreFiles.SelectedItem.Value.Length > 0)
			{
				filepath = StoreFiles.SelectedItem.Value;
			}
			else
			{
				Span1.InnerHtml = "Error: you must enter a file name or select file from library for Downloading a protected file.";
				return;
			}
			// The email is checked after the upload, so a rejected request has already saved the
			// file.
			if( UserEmailId.Text == null || UserEmailId.Text.Length == 0)
			{  
				Span1.InnerHtml = "Error: you must enter a valid user email Id for Downloading a protected file.";
				return;
			}
			String DownloadDocName = null;
			if(filepath != null)
			{
				DocStore docRef = new DocStore();
				// A name ending in "rmh" is used as given. Otherwise the extension becomes "rmh":
				// "C:\temp\report.doc" gives "report.rmh", and a bare "report.doc" also gives
				// "report.rmh". A bare name with no "." yields just "rmh".
				if(filepath.EndsWith("rmh"))
				{
					DownloadDocName = filepath;
				}
				else
				{
					if(filepath.LastIndexOf("\\") == -1)
					{
						DownloadDocName = filepath.Substring(0,filepath.LastIndexOf(".")+1);
					}
					else
					{
						DownloadDocName = System.IO.Path.ChangeExtension(filepath.Substring(filepath.LastIndexOf("\\")+1), ".");
					}
					DownloadDocName += "rmh";
				}
								
				SelectedStore = docRef.GetStoreList()[0];
				// Clear the response so that the client can download the file.
				//updated this with new string format method incase the filename includes a "%"
				string downloadfilename = String.Format("attachment; filename={0};", DownloadDocName);
				// Clearing drops the page markup, so only the file bytes are sent. Response.End
				// then stops the page from rendering anything after them.
				Response.Clear();							
				Response.ContentType = "text/rmh";
				Response.AddHeader("content-disposition",downloadfilename);
				Response.BinaryWrite(docRef.PreLicenseDocument(filepath, SelectedStore, UserEmailId.Text));
				Response.End();
			}		
		}
	}
}
