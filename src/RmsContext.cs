using System;
using System.Collections.Specialized;

namespace RMSSDKSamples
{
	// The settings handed to a document's RMS calls, by key: RMSHost, USER_ID.
	public class RmsContext : NameValueCollection
	{
	}
}
