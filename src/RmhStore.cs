using System;
using System.IO;

namespace RMSSDKSamples
{
	// A document store: a folder holding documents and their protected .rmh copies.
	public class RmhStore
	{
		private String m_StoreFolder;

		public RmhStore(String storeName, String storeFolder)
		{
			m_StoreFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, storeFolder);
		}

		public String[] GetStoreDirectory()
		{
			return (Directory.GetFiles(m_StoreFolder));
		}

		public bool Contains(String name)
		{
			return (File.Exists(PublishedPath(name)));
		}

		// The store's .rmh copy of a document: its file name after the last '\' or '/', extension swapped.
		public String PublishedPath(String name)
		{
			String fileName = name.Substring(name.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
			return (Path.Combine(m_StoreFolder, Path.ChangeExtension(fileName, ".rmh")));
		}
	}
}
