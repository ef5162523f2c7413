// Stand-in for System.Security.Cryptography.ProtectedData (DPAPI, package
// System.Security.Cryptography.ProtectedData), which works on Windows only. Where the OS is not Windows,
// 001's csproj compiles this file in place of the package.
// Like DPAPI's CurrentUser scope it encrypts with a key that belongs to the user: a random AES-256 key kept
// in the user's profile, readable by that user only. The optional entropy is bound in as associated data.
// Layout of the protected bytes: nonce (12) | tag (16) | cipher text. Internal, so parts that reference 001
// and the real package keep seeing only the package.
using System.IO;

// Compiled only where the OS is not Windows, so the Unix file modes always apply.
#pragma warning disable CA1416

namespace System.Security.Cryptography
{
    internal enum DataProtectionScope
    {
        CurrentUser = 0,
    }

    internal static class ProtectedData
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;

        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            var result = new byte[NonceSize + TagSize + userData.Length];
            RandomNumberGenerator.Fill(result.AsSpan(0, NonceSize));
            using var aes = new AesGcm(GetUserKey(), TagSize);
            aes.Encrypt(result.AsSpan(0, NonceSize), userData, result.AsSpan(NonceSize + TagSize),
                result.AsSpan(NonceSize, TagSize), optionalEntropy);
            return result;
        }

        /// <summary>
        /// Data not protected with this user's key throws CryptographicException, as DPAPI does.
        /// </summary>
        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            if (encryptedData.Length < NonceSize + TagSize)
            {
                throw new CryptographicException("The data is invalid.");
            }

            var result = new byte[encryptedData.Length - NonceSize - TagSize];
            using var aes = new AesGcm(GetUserKey(), TagSize);
            aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize),
                encryptedData.AsSpan(NonceSize, TagSize), result, optionalEntropy);
            return result;
        }

        private static byte[] GetUserKey()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ProtectedData");
            var keyPath = Path.Combine(dir, "CurrentUser.key");
            if (!File.Exists(keyPath))
            {
                Directory.CreateDirectory(dir, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
                var tempPath = $"{keyPath}.{Guid.NewGuid():N}";
                using (var stream = new FileStream(tempPath, new FileStreamOptions
                       {
                           Mode = FileMode.CreateNew, Access = FileAccess.Write,
                           UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite
                       }))
                {
                    stream.Write(RandomNumberGenerator.GetBytes(32));
                }

                try
                {
                    // Whoever moves first sets the key; a process that loses the race uses that one.
                    File.Move(tempPath, keyPath);
                }
                catch (IOException)
                {
                    File.Delete(tempPath);
                }
            }

            return File.ReadAllBytes(keyPath);
        }
    }
}
