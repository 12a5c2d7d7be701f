/*
 * Turns text into an uppercase hex string and back by XOR-ing each UTF-8 byte with an eight-entry
 * table. It cycles through the table from a start position derived from a second string, so
 * DecryptText needs the same second string to recover the text.
 */
using System;
using System.Globalization;
using System.Text;

namespace RLACommon
{
	public static class Encryptor
	{
		static int[] fRoller = new int[]
		{
			0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88
		};

		public static string EncryptText(string txt, string strForHashCalc)
		{
			if (string.IsNullOrEmpty(txt))
				return txt;

			byte[] inputMessage = Encoding.UTF8.GetBytes(txt);
			int rol_index = fGetStartValue(strForHashCalc);
			StringBuilder sb = new StringBuilder();
			foreach (byte aByte in inputMessage)
			{
				// Each byte becomes two hex digits, so the output is twice the UTF-8 byte length.
				int res = (fRoller[rol_index++] ^ aByte);
				sb.Append(string.Format("{0:X2}", res));
				if (rol_index >= fRoller.Length)
					rol_index = 0;
			}
			return sb.ToString();
		}

		public static string DecryptText(string txt, string strForHashCalc)
		{
			// Sanity check
			if (string.IsNullOrEmpty(txt) || ((txt.Length % 2) != 0))
				return null;

			int rol_index = fGetStartValue(strForHashCalc);
			byte[] msg = new byte[txt.Length/2];
			int txtIdx = 0;
			int msgIdx = 0;
			while (txtIdx < txt.Length)
			{
				try
				{
					byte aByte = (byte)(fRoller[rol_index++] ^ short.Parse(txt.Substring(txtIdx, 2), NumberStyles.AllowHexSpecifier));
					msg[msgIdx] = aByte;
				}
				catch (Exception ex)
				{
					if (ex is FormatException || ex is OverflowException)
						return null;
					throw;
				}
				if (rol_index >= fRoller.Length)
					rol_index = 0;
				txtIdx += 2;
				msgIdx++;
			}
			try
			{
				return Encoding.UTF8.GetString(msg);
			}
			catch (DecoderFallbackException)
			{
				return null;
			}
		}

		/// <summary>
		/// XORs all character codes together and takes the result modulo the table length. For
		/// example, "AB" gives 65 ^ 66 = 3, so the cycle starts at entry 3. Null or empty gives 0.
		/// </summary>
		private static int fGetStartValue(string txt)
		{
			if (string.IsNullOrEmpty(txt))
				return 0;
			int result = 0;
			foreach (var chr in txt)
			{
				result ^= chr;
			}
			return result % fRoller.Length;
		}
	}
}
