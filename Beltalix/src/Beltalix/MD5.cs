using System.Text;

namespace Beltalix
{
	public static class MD5
	{
		/// <summary>
		/// Lowercase hex MD5 of the text's UTF-8 bytes.
		/// </summary>
		public static string Md5Sum(string pText)
		{
			byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(pText));
			StringBuilder buf = new StringBuilder();
			foreach(byte b in hash){
				buf.Append(b.ToString("x2"));
			}
			return buf.ToString();
		}
	}
}
