/*
 * Hashes a file's bytes with MD5 and returns the hash as Base64, or an empty string when the file
 * cannot be opened or read.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Pritarix.Standard.Models.Diagnostics {
    public static class FileHelper {

        public static string ComputeFileContentMD5(string filename) {
            try {
                using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                    var alg = MD5.Create();
                    byte[] hash = alg.ComputeHash(stream);
                    return Convert.ToBase64String(hash);
                }
            }
            catch {

                return "";
            }
        }
    }
}
