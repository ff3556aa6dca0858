/*
 * Groups shared helpers: mapping a CHP file suffix to its file type and then to the analysis types
 * it allows, English-culture number parsing, an ASCII check, MD5 file checksums, and AES
 * encryption of setting values. Encryption uses a 32-byte key that is read from, or first written
 * to, a TAC.key file in the ConfigService folder. The key is loaded once per process, on the first
 * Encrypt or Decrypt of a non-empty value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TACLibrary
{
	public enum AnalysisType
	{
		GeneT,
		Exon,
		Methylation,
		Splicing
	}

	public enum ChpFileType
	{
		Unknown,
		Gene,
		Exon,
		Methylation,
		Splicing
	}

	public static class Utils
	{
		private static readonly Lazy<byte[]> _cipherKey = new Lazy<byte[]>(LoadCipherKey);

		/// <summary>
		/// Lookups ignore case and run after leading dots are trimmed, so ".exon.chp" and
		/// "METH.CHP" both resolve.
		/// </summary>
		private static readonly Dictionary<string, ChpFileType> _chpFileTypes = new Dictionary<string, ChpFileType>(StringComparer.OrdinalIgnoreCase)
		{
			{ "gene.chp", ChpFileType.Gene },
			{ "exon.chp", ChpFileType.Exon },
			{ "meth.chp", ChpFileType.Methylation },
			{ "splice.chp", ChpFileType.Splicing }
		};

		/// <summary>
		/// A fixed culture keeps '.' as the decimal separator whatever the machine's culture is.
		/// </summary>
		public static readonly CultureInfo EnglishCulture = new CultureInfo("en-US");

		public static ChpFileType GetChpFileType(string chpFileSuffix)
		{
			ChpFileType type;
			if (chpFileSuffix != null && _chpFileTypes.TryGetValue(chpFileSuffix.TrimStart('.'), out type))
				return type;
			return ChpFileType.Unknown;
		}

		public static AnalysisType[] GetSupportedAnalysisTypes(ChpFileType chpFileType)
		{
			switch (chpFileType)
			{
				case ChpFileType.Gene:
					return new[] { AnalysisType.GeneT };
				case ChpFileType.Exon:
					return new[] { AnalysisType.Exon };
				case ChpFileType.Methylation:
					return new[] { AnalysisType.Methylation };
				case ChpFileType.Splicing:
					return new[] { AnalysisType.Splicing };
				default:
					// Unknown gives an empty array rather than null.
					return new AnalysisType[0];
			}
		}

		// A random key of the user's own, kept beside the settings, so that no two users share it.
		private static byte[] LoadCipherKey()
		{
			var path = Path.Combine(ConfigService.Instance.Folder, "TAC.key");
			if (File.Exists(path))
				return Convert.FromBase64String(File.ReadAllText(path));
			var key = new byte[32];
			using (var random = RandomNumberGenerator.Create())
				random.GetBytes(key);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, Convert.ToBase64String(key));
			return key;
		}

		// Aes.Create() gives a new random IV, which Encrypt stores in front of the value.
		private static SymmetricAlgorithm CreateCipher()
		{
			var aes = Aes.Create();
			aes.Key = _cipherKey.Value;
			return aes;
		}

		/// <summary>
		/// Null and empty text pass through unchanged. Otherwise the Base64 output holds the
		/// 16-byte IV followed by the ciphertext. For example, 6 UTF-8 bytes are padded to one
		/// 16-byte block, making 32 bytes in all, or 44 Base64 characters.
		/// </summary>
		public static string Encrypt(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			using (var aes = CreateCipher())
			using (var encryptor = aes.CreateEncryptor())
			{
				var bytes = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(aes.IV.Concat(encryptor.TransformFinalBlock(bytes, 0, bytes.Length)).ToArray());
			}
		}

		public static string Decrypt(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			var bytes = Convert.FromBase64String(text);
			using (var aes = CreateCipher())
			{
				// Splits the value the way Encrypt built it: the first 16 bytes are the IV, and
				// the rest is decrypted with the stored key.
				aes.IV = bytes.Take(16).ToArray();
				using (var decryptor = aes.CreateDecryptor())
					return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 16, bytes.Length - 16));
			}
		}

		/// <summary>
		/// Returns the first character above 127 through illegal, or '\0' when there is none. The
		/// text must not be null.
		/// </summary>
		public static bool IsASCIIString(string text, out char illegal)
		{
			foreach (var c in text)
			{
				if (c > 127)
				{
					illegal = c;
					return false;
				}
			}
			illegal = '\0';
			return true;
		}

		public static float? ParseFloat_EN(string text)
		{
			float value;
			// NumberStyles.Float accepts a sign, a decimal point and an exponent, but no thousands
			// separators. Null or unparsable text gives null.
			if (float.TryParse(text, NumberStyles.Float, EnglishCulture, out value))
				return value;
			return null;
		}

		public static int? ParseInt_EN(string text)
		{
			int value;
			// The Integer style allows no decimal point, so "4.2" gives null.
			if (int.TryParse(text, NumberStyles.Integer, EnglishCulture, out value))
				return value;
			return null;
		}

		public static string GetFileCheckSum(string path)
		{
			if (!File.Exists(path))
				return null;
			using (var md5 = MD5.Create())
			using (var stream = File.OpenRead(path))
			{
				// Produces lowercase hex without dashes, the same form as the file_checksum values
				// the tests compare it with.
				return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
			}
		}
	}
}
