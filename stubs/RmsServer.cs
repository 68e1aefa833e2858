// Stand-in for the RMS licensing server and its client library, which can't be had here.
// It protects content with a fresh AES key, keeps the issuing host, that key and the users
// granted in the protected copy as text lines, and issues a use licence only to a user granted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RmsClient
{
	public class RmsServer
	{
		private String m_Host;

		public RmsServer(String host)
		{
			m_Host = host;
		}

		// Encrypts the content and grants the user, where one is given.
		public byte[] Protect(byte[] content, String user)
		{
			List<String> lines = new List<String>();
			using (Aes aes = Aes.Create())
			{
				byte[] encrypted = aes.CreateEncryptor().TransformFinalBlock(content, 0, content.Length);
				lines.Add("RMH");
				lines.Add("host=" + m_Host);
				lines.Add("key=" + Convert.ToBase64String(aes.Key));
				lines.Add("iv=" + Convert.ToBase64String(aes.IV));
				lines.Add("content=" + Convert.ToBase64String(encrypted));
			}
			return (Grant(ToBytes(lines), user));
		}

		// Adds the user to the users granted on the protected copy.
		public byte[] Grant(byte[] protectedCopy, String user)
		{
			List<String> lines = ToLines(protectedCopy);
			if (user != null && !lines.Contains("user=" + user))
			{
				lines.Insert(lines.Count - 1, "user=" + user);
			}
			return (ToBytes(lines));
		}

		public byte[] IssueUseLicense(byte[] protectedCopy, String user)
		{
			if (user == null || !ToLines(protectedCopy).Contains("user=" + user))
			{
				throw (new UnauthorizedAccessException(user + " is not granted on this document"));
			}
			return (Encoding.UTF8.GetBytes("LICENSE issuer=" + m_Host + " user=" + user + "\n"));
		}

		private static List<String> ToLines(byte[] protectedCopy)
		{
			List<String> lines = new List<String>(Encoding.UTF8.GetString(protectedCopy).Split('\n'));
			if (lines[0] != "RMH")
			{
				throw (new InvalidDataException("not a protected copy"));
			}
			return (lines);
		}

		private static byte[] ToBytes(List<String> lines)
		{
			return (Encoding.UTF8.GetBytes(String.Join("\n", lines)));
		}
	}
}
