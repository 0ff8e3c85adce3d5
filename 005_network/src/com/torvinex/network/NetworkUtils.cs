/*
 * Static helpers for the network layer: four-byte big-endian integer conversion, and gzip
 * compression of byte arrays and of strings. Strings travel as Base64 text of gzipped UTF-8 bytes.
 */
using System;
using ICSharpCode.SharpZipLib.GZip;

namespace pelvotro.network
{
	public class NetworkUtils
	{
		public NetworkUtils() : base()
		{
		}
		
		/// <summary>
		/// Writes the most significant byte first, so 258 becomes {0, 0, 1, 2}.
		/// </summary>
		public static byte[] intToByteArray (int len) 
		{
			byte[] data = new byte[4];
			data[0] = (byte)(len >> 24);
			data[1] = (byte)(len >> 16);
			data[2] = (byte)(len >> 8);
			data[3] = (byte)(len);
			return data;
		}
		
		/// <summary>
		/// Folds the bytes in most-significant-first order, which reverses intToByteArray for four
		/// bytes: {0, 0, 1, 2} gives 1*256 + 2 = 258, and an empty array gives 0.
		/// </summary>
		public static int byteArrayToInt (byte[] data) 
		{
			int value = 0;
			for (int i = 0; i < data.Length; i++)
			{
			  value = (value << 8) + (data[i] & 0xff);
			}
			return value;
		}

		public static string Compress(string value) 
		{
			return Convert.ToBase64String(Compress(System.Text.Encoding.UTF8.GetBytes(value)));
		}
		
		public static string Decompress(string value) 
		{
			return System.Text.Encoding.UTF8.GetString(Decompress(Convert.FromBase64String(value)));
		}
		
		public static byte[] Decompress(byte[] gzip) 
		{
			using (GZipInputStream stream = new GZipInputStream(new System.IO.MemoryStream(gzip))) 
			{
				const int size = 4096;
				byte[] buffer = new byte[size];
				using (System.IO.MemoryStream memory = new System.IO.MemoryStream()) 
				{
					int count = 0;
					do 
					{
						// Reads in 4096-byte chunks until Read returns 0, which collects
						// decompressed output of any length.
						count = stream.Read(buffer, 0, size);
						if (count > 0) 
						{
							memory.Write(buffer, 0, count);
						}
					}
					while (count > 0);
					return memory.ToArray();
				}
			}
		}

		public static byte[] Compress(byte[] raw) 
		{
			using (System.IO.MemoryStream memory = new System.IO.MemoryStream()) 
			{
				using (GZipOutputStream gzip = new GZipOutputStream(memory)) 
				{
					gzip.Write(raw, 0, raw.Length);
					// Closing writes the gzip trailer into memory before ToArray copies it, and
					// ToArray still works on a closed MemoryStream.
					gzip.Close();
				}
				
				return memory.ToArray();
			}
		}
	}
}
