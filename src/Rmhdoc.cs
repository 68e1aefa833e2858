using System;
using System.IO;
using RmsClient;

namespace RMSSDKSamples
{
	// A document of a store, published into it as a rights-protected .rmh copy.
	public class Rmhdoc
	{
		private RmhStore m_Store;

		public Rmhdoc(String storeName, String storeFolder) : this(new RmhStore(storeName, storeFolder))
		{
		}

		public Rmhdoc(RmhStore store)
		{
			m_Store = store;
		}

		public void Publish(String documentPath, RmsContext context)
		{
			byte[] content = File.ReadAllBytes(documentPath);
			RmsServer server = new RmsServer(context["RMSHost"]);
			File.WriteAllBytes(m_Store.PublishedPath(documentPath), server.Protect(content, context["USER_ID"]));
		}

		public void Republish(String name, RmsContext context)
		{
			String copyPath = m_Store.PublishedPath(name);
			RmsServer server = new RmsServer(context["RMSHost"]);
			File.WriteAllBytes(copyPath, server.Grant(File.ReadAllBytes(copyPath), context["USER_ID"]));
		}

		// Writes a use licence for context["USER_ID"] followed by the protected copy into a new file.
		public String PreLicense(String name, RmsContext context)
		{
			byte[] copy = File.ReadAllBytes(m_Store.PublishedPath(name));
			RmsServer server = new RmsServer(context["RMSHost"]);
			byte[] license = server.IssueUseLicense(copy, context["USER_ID"]);
			String prelicenseFile = Path.GetTempFileName();
			using (FileStream fs = new FileStream(prelicenseFile, FileMode.Create))
			{
				fs.Write(license, 0, license.Length);
				fs.Write(copy, 0, copy.Length);
			}
			return (prelicenseFile);
		}
	}
}
