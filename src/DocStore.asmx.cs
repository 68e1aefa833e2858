using System;
using System.ComponentModel;
using System.Configuration;
using System.Web;
using System.Web.Services;
using System.Collections.Specialized;

namespace RMSSDKSamples
{
	/// <summary>
	/// Web service over the stores named in the RmhDocLib configuration sections. A store name is
	/// the key in both sections: StoreConfig gives the store value and ServerConfig gives that
	/// store's RMS host.
	/// </summary>
	public class DocStore : System.Web.Services.WebService
	{
		public DocStore()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
			// Both collections are read once per instance, and every method looks them up by store
			// name.
			m_StoreConfig = (NameValueCollection)ConfigurationSettings.GetConfig("RmhDocLib/StoreConfiguration");
			m_ServerConfig = (NameValueCollection)ConfigurationSettings.GetConfig("RmhDocLib/RMSServerConfiguration");
		}

		#region Component Designer generated code
		//Required by the Web Services Designer 
		private IContainer components = null;
		public NameValueCollection m_StoreConfig;
		public NameValueCollection m_ServerConfig;
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		///		Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		#endregion

		[WebMethod]
		public String[] GetStoreList()
		{
			// Keys come back in configuration order. Callers take element 0 as the default store,
			// so the first configured store is the default. With no stores configured, the array
			// is empty.
			String[] StoreList = new String[m_StoreConfig.Keys.Count];
			for(int index = 0; index < m_StoreConfig.Keys.Count; index++)
			{
				StoreList[index] = m_StoreConfig.Keys[index];
			}
			return (StoreList);
		}
 
		[System.Web.Services.WebMethod]
		public string[] BrowseStores(String storeName)
		{
			RmhStore myStore;
			String[] files = null;
			// A null name returns null, not an empty array.
			if (storeName != null)
			{
				myStore = new RmhStore(storeName, m_StoreConfig[storeName]);
				files = myStore.GetStoreDirectory();
				
			}
			return (files);
		}
	
		[WebMethod]
		public void PublishDocument(String DocumentPath, String storeName)
		{
			if (DocumentPath == null || storeName == null)
			{
				throw (new ArgumentNullException());
			}
			Rmhdoc myDoc = new Rmhdoc(storeName, m_StoreConfig[storeName]);
			RmsContext publishContext = new RmsContext();
			// The host is looked up under the same store name. A store missing from the server
			// section therefore gets a null RMSHost.
			publishContext["RMSHost"]=m_ServerConfig[storeName];
			myDoc.Publish(DocumentPath, publishContext);
		}
			
		[WebMethod]
		public byte[] PreLicenseDocument(String PublishedDocName, String storeName, string userEmail)
		{
			if (PublishedDocName == null || storeName == null || userEmail ==null)
			{
				throw(new ArgumentNullException());
			}
			RmhStore myStore =  new RmhStore(storeName, m_StoreConfig[storeName]);
			Rmhdoc myDoc = new Rmhdoc(myStore);
			RmsContext myContext = new RmsContext();
			myContext["RMSHost"]=m_ServerConfig[storeName];

			// This rejects an empty address. A null address is already rejected above.
			if(userEmail == null || userEmail.Length == 0)
				throw(new ArgumentNullException("userEmail"));
				
			myContext["USER_ID"] = userEmail;
			// A document already in the store is republished. Otherwise it is published first, so
			// PreLicense always works on a published copy.
			if(myStore.Contains(PublishedDocName))
			{
				myDoc.Republish(PublishedDocName,myContext);
			}
			else
			{
				myDoc.Publish(PublishedDocName,myContext);
			}
			String prelicenseFile = myDoc.PreLicense(PublishedDocName, myContext);
			System.IO.FileInfo f=new System.IO.FileInfo(prelicenseFile);
			// Set up the File Stream and Binary Reader for the prelicensed file
			System.IO.FileStream fs=new System.IO.FileStream(prelicenseFile,System.IO.FileMode.Open);
			System.IO.BinaryReader r=new System.IO.BinaryReader(fs);
			// The buffer is sized from the prelicensed file. Convert.ToInt32 throws
			// OverflowException for files over 2,147,483,647 bytes.
			byte[]byteContent = new byte[f.Length];
			try
			{
				// Read the file content into the content buffer
				r.Read(byteContent,0,System.Convert.ToInt32(f.Length));
				//Return the byte array of the document
				return (byteContent);
			}
			finally
			{
				//PreLicensed file.
				if (fs!=null) fs.Close();
			}
		}
	}
}
