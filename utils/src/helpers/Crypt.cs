/*
 * Hashes strings with SHA-1 and encrypts or decrypts bytes and strings with a password-derived
 * Rijndael key. Encryption derives a 16-byte key from the password over a fresh 16-byte salt with
 * 10000 iterations, then writes salt, IV and ciphertext into one buffer. Decryption reads that
 * 32-byte header back to rebuild the same key and IV. The string overloads wrap the byte forms
 * with UTF-8 and Base64, so Decrypt_Symmetric(string) expects Base64 in the layout
 * Encrypt_Symmetric(string) produces.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace utils.helpers
{
	/// <summary>
	/// Provides simple method for SHA1 hashing and encrypting &amp; decrypting using two-way symmetric encryption.
	/// </summary>
	public class Crypt
	{		
		/// <summary>
		/// Crypts value with hashing algorithm
		/// </summary>
		/// <param name="password">string to crypt</param>
		/// <returns>Encrypted string</returns>
		public static string GetHash_SHA1(string password)
		{
			StringBuilder sb = new StringBuilder();
			SHA1 sha = SHA1.Create();
			// The input is trimmed before hashing, so "abc" and " abc " give the same hash; a null
			// password throws here.
			byte[] hashBytes = sha.ComputeHash(Encoding.UTF8.GetBytes(password.Trim()));
			
			foreach (byte h in hashBytes)
				sb.Append(h.ToString("X2").ToLower());
			return sb.ToString();			
		}
		/// <summary>
		/// Encrypts data with the specified password
		/// </summary>
		/// <param name="data">Data to encrypt</param>
		/// <param name="password">Password to use</param>
		/// <returns>Encrypted data</returns>		
		public static byte[] Encrypt_Symmetric(byte[] data, string password)
		{
			SymmetricAlgorithm algorithm = Rijndael.Create();
			// A random salt and IV lead the data, so equal plaintexts encrypt differently.
			Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password,16,10000);
			// The 16-byte key makes this 128-bit Rijndael, and the IV is the random one the
			// algorithm generated when it was created.
			ICryptoTransform transform = algorithm.CreateEncryptor(key.GetBytes(16),algorithm.IV);			
			MemoryStream stream = new MemoryStream();
			stream.Write(key.Salt,0,16);
			stream.Write(algorithm.IV,0,16);
			CryptoStream cs = new CryptoStream(stream,transform,CryptoStreamMode.Write);
			cs.Write(data,0,data.Length);
			// FlushFinalBlock writes the padded last block, without which the tail of the data
			// would be lost; with the default padding 5 bytes of data become one 16-byte block, so
			// the result is 16 + 16 + 16 = 48 bytes.
			cs.FlushFinalBlock();
			return stream.ToArray();
		}
		/// <summary>
		/// Encrypts data with the specified password (string version)
		/// </summary>
		/// <param name="data">Data to encrypt</param>
		/// <param name="password">Password to use</param>
		/// <returns>Encrypted data</returns>		
		public static string Encrypt_Symmetric(string data, string password)
		{
			return Convert.ToBase64String(Encrypt_Symmetric(System.Text.Encoding.UTF8.GetBytes(data),password));
		}

		/// <summary>
		/// Decrypts data with the specified password
		/// </summary>
		/// <param name="data">Data to decrypt</param>
		/// <param name="password">The password to use</param>
		/// <returns>Decrypted data</returns>
		public static byte[] Decrypt_Symmetric(byte[] data, string password)
		{			
			BinaryReader br = new BinaryReader(InternalDecrypt(data,password));
			// ReadBytes stops at the end of the decrypted stream, so asking for data.Length bytes,
			// which is always more than the plaintext, returns all of it.
			return br.ReadBytes(data.Length);
		}
		/// <summary>
		/// Decrypts data with the specified password (string version).
		/// Base 64 string expected to decrypt
		/// </summary>
		/// <param name="data">Data to decrypt</param>
		/// <param name="password">The password to use</param>
		/// <returns>Decrypted data</returns>
		public static string Decrypt_Symmetric(string data, string password)
		{			
			CryptoStream cs = InternalDecrypt(Convert.FromBase64String(data),password);
			StreamReader sr = new StreamReader(cs);
			return sr.ReadToEnd();
		}
		private static CryptoStream InternalDecrypt(byte[] data, string password)
		{			
			SymmetricAlgorithm algorithm = Rijndael.Create();
			byte[] salt = new byte[16], iv = new byte[16];
			// Input shorter than 32 bytes makes these copies throw, and salt and IV must sit in
			// the order Encrypt_Symmetric wrote them.
			Array.Copy(data,0,salt,0,16);
			Array.Copy(data,16,iv,0,16);
			// The same password, salt and iteration count rebuild the exact key used to encrypt;
			// any other password yields a different key.
			ICryptoTransform transform = algorithm.CreateDecryptor(new Rfc2898DeriveBytes(password,salt,10000).GetBytes(16),iv);			
			MemoryStream stream = new MemoryStream(data,32,data.Length-32);
			return new CryptoStream(stream,transform,CryptoStreamMode.Read);
		}

	}
}
