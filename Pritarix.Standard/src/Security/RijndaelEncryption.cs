/*
 * Encrypts strings to Rijndael ciphertext and back using RijndaelManaged with its default
 * settings: 128-bit blocks, CBC mode and PKCS7 padding. GenerateKey yields a random key (key1) and
 * IV (key2). The output stores neither, so the same pair must be passed unchanged to an encrypt
 * call and to the decrypt call that reverses it. Encryption writes the text through a StreamWriter
 * into a CryptoStream over a MemoryStream, and the string variant only wraps those bytes in
 * Base64. Each Decrypt overload undoes one encrypt method: the byte overload pairs with
 * EncryptToBytes, and the string overload pairs with EncryptToString.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Security.Cryptography;

namespace Pritarix.Standard.Security
{
    /// <summary>
    /// General Invalid Hash Exception
    /// </summary>
    public class InvalidHashException : Exception
    {
        /// <summary>
        /// contructor
        /// </summary>
        public InvalidHashException() : base() { }
        /// <summary>
        /// contructor with parameter
        /// </summary>
        public InvalidHashException(string message) : base(message) { }
        /// <summary>
        /// contructor with second exception
        /// </summary>
        public InvalidHashException(string message, Exception inner) : base(message, inner) { }
       
    }
    /// <summary>
    /// general invalid operation exception
    /// </summary>
    public class InvalidOperationException : Exception
    {
        /// <summary>
        /// Default contructor
        /// </summary>
        public InvalidOperationException() : base() { }
        /// <summary>
        /// contructor with message 
        /// </summary>
        public InvalidOperationException(string message) : base(message) { }
        /// <summary>
        /// contructor with message and inner excetpion 
        /// </summary>
        public InvalidOperationException(string message, Exception inner) : base(message, inner) { }
        
    }
    /// <summary>
    /// Rijndael Encryption  Algorithm
    /// </summary>
    public class RijndaelEncryption
    {

        /// <summary>
        /// Generate Key  
        /// </summary>
        /// <param name="key1">Password (first part )</param>
        /// <param name="key2">Password (second part )</param>
        public static void GenerateKey(out byte[] key1, out byte[] key2)
        {
            // Create a new instance of the RijndaelManaged class and generate
            // Key and IV data:
            using (var myRijndael = new RijndaelManaged())
            {
                // With the default 256-bit key size this fills Key with 32 random bytes, and
                // GenerateIV fills IV with 16 random bytes to match the 128-bit block size.
                myRijndael.GenerateKey();
                myRijndael.GenerateIV();
                // Return Key and IV data:
                key1 = myRijndael.Key;
                // Both out parameters are assigned inside the using block, before the algorithm
                // object is disposed, so callers always receive both arrays.
                key2 = myRijndael.IV;
            }
        }
        /// <summary>
        /// Encrypt String to byte array
        /// </summary>
        /// <param name="stringInput">String input</param>
        /// <param name="key1">Password (first part )</param>
        /// <param name="key2">Password (second part )</param>
        /// <returns></returns>
        public static byte[] EncryptToBytes(string stringInput, byte[] key1, byte[] key2)
        {
            // An empty string is rejected just like null, so "" can never be encrypted and callers
            // must handle it before calling.
            if ((stringInput == null) || (stringInput.Length <= 0))
                throw new ArgumentNullException(nameof(stringInput));
            // Only null or empty is checked here. A key that is not 16, 24 or 32 bytes long passes
            // this check and then fails at the Key setter with a CryptographicException.
            if ((key1 == null) || (key1.Length == 0))
                throw new ArgumentNullException("Key");
            // The IV must be exactly 16 bytes to match the block size, otherwise the IV setter
            // throws.
            if ((key2 == null) || (key2.Length == 0))
                throw new ArgumentNullException("IV");

            // Create an instance of the Rijndael class with the Key and IV data.

            byte[] encrypted;

            using (var rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Key = key1;
                rijndaelManaged.IV = key2;

                // Create an encryptor to perform the stream transform.
                var encryptor = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        // The writer encodes as UTF-8 by default. Disposing it flushes and closes
                        // the CryptoStream, which writes the final padded block, so the ciphertext
                        // is complete only after this using block ends.
                        using (var streamWriter = new StreamWriter((Stream)cryptoStream))
                        {
                            //Write all data to the stream.
                            streamWriter.Write(stringInput);
                        }
                        // ToArray still works even though the chained dispose has closed the
                        // memory stream. With PKCS7 the output is the input's UTF-8 length rounded
                        // up to the next multiple of 16: 5 bytes give 16, and exactly 16 bytes
                        // give 32.
                        encrypted = memoryStream.ToArray();
                    }
                }
            }
            // Return encrypted bytes
            return encrypted;
        }
        /// <summary>
        /// Encrypt a string  and return a Base64 string 
        /// </summary>
        /// <param name="stringInput"></param>
        /// <param name="key1"></param>
        /// <param name="key2"></param>
        /// <returns></returns>
        public static string EncryptToString(string stringInput, byte[] key1, byte[] key2)
        {
            // Same validation as EncryptToBytes: a null or empty text, key or IV throws
            // ArgumentNullException before any crypto object is created.
            if ((stringInput == null) || (stringInput.Length <= 0))
                throw new ArgumentNullException(nameof(stringInput));
            if ((key1 == null) || (key1.Length == 0))
                throw new ArgumentNullException("Key");
            if ((key2 == null) || (key2.Length == 0))
                throw new ArgumentNullException("IV");

            // Create an instance of the Rijndael class with the Key and IV data.

            byte[] encrypted;
            string encryptedString;
            using (var rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Key = key1;
                rijndaelManaged.IV = key2;

                // Create an encryptor to perform the stream transform.
                var encryptor = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        // Same write-then-dispose order as EncryptToBytes; reading the buffer
                        // before this writer is disposed would miss the last padded block.
                        using (var streamWriter = new StreamWriter((Stream)cryptoStream))
                        {
                            //Write all data to the stream.
                            streamWriter.Write(stringInput);
                        }
                        encrypted = memoryStream.ToArray();

                    }
                }
            }
            // Return encrypted data
            encryptedString = Convert.ToBase64String(encrypted);
            // Base64 turns every 3 bytes into 4 characters, rounding up, so 16 ciphertext bytes
            // become 24 characters and 32 bytes become 44.
            return encryptedString;
        }

        /// <summary>
        /// Decrypt encrypted bytes 
        /// </summary>
        /// <param name="encryptedBytes">bytes encrypted</param>
        /// <param name="key1">Password (first part )</param>
        /// <param name="key2">Password (second part )</param>
        /// <returns></returns>
        public static string Decrypt(byte[] encryptedBytes, byte[] key1, byte[] key2)
        {
            // An empty array is rejected as well as null; any real ciphertext is at least one
            // 16-byte block.
            if ((encryptedBytes == null) || (encryptedBytes.Length == 0))
                throw new ArgumentNullException("encryptedString");
            if ((key1 == null) || (key1.Length == 0))
                throw new ArgumentNullException("Key");
            if ((key2 == null) || (key2.Length == 0))
                throw new ArgumentNullException("IV");
            // string that will contain  result
            string plaintext = null;

            using (var rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Key = key1;
                rijndaelManaged.IV = key2;

                // The key and IV must be the ones used to encrypt. With a wrong pair the padding
                // check usually fails with a CryptographicException during the read; otherwise the
                // result is garbled text.
                var decryptor = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                using (var memoryStream = new MemoryStream(encryptedBytes))
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        using (var streamReader = new StreamReader(cryptoStream))
                        {
                            // ReadToEnd pulls every decrypted block and the padding is stripped.
                            // The reader's UTF-8 default matches the encoding the encrypt methods
                            // wrote.
                            var result = streamReader.ReadToEnd();
                            plaintext = result;
                        }
            }
            // Null is only the starting value: on success this always holds the decrypted text,
            // and any failure throws instead of returning.
            return plaintext;
        }
        /// <summary>
        /// Decrypt encrypted  string
        /// </summary>
        /// <param name="encryptedString"></param>
        /// <param name="key1"></param>
        /// <param name="key2"></param>
        /// <returns></returns>
        public static string Decrypt(string encryptedString, byte[] key1, byte[] key2 )
        {
            // Validation mirrors the byte overload, and an empty string is rejected before any
            // Base64 conversion.
            if ((encryptedString == null) || (encryptedString.Length <= 0))
                throw new ArgumentNullException(nameof(encryptedString));
            if ((key1 == null) || (key1.Length == 0))
                throw new ArgumentNullException("Key");
            if ((key2 == null) || (key2.Length == 0))
                throw new ArgumentNullException("IV");
            // string that will contain  result
            string plaintext = null;
            
            using (var rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Key = key1;
                rijndaelManaged.IV = key2;
               
                var decryptor = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                // Turns the Base64 from EncryptToString back into raw ciphertext; malformed input
                // throws a FormatException before any decryption is attempted.
                var bytesToDecrypt = Convert.FromBase64String(encryptedString);
                using (var memoryStream = new MemoryStream(bytesToDecrypt))
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        using (var streamReader = new StreamReader(cryptoStream))
                        {
                            var result = streamReader.ReadToEnd();
                            plaintext = result;
                        }
            }
            return plaintext;
        }
    }
}
