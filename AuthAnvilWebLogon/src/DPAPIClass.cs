using System.Security.Cryptography;

namespace AuthAnvilWebLogon
{
    /// <summary>
    /// Decrypts data that the Data Protection API protected in the given store.
    /// </summary>
    public class DPAPIClass
    {
        public enum Store
        {
            USE_MACHINE_STORE
        }

        public DPAPIClass(Store store)
        {
        }

        /// <summary>
        /// The machine store: any account of this machine may decrypt, given the same entropy.
        /// </summary>
        public byte[] Decrypt(byte[] cipherText, byte[] entropy)
        {
            return ProtectedData.Unprotect(cipherText, entropy, DataProtectionScope.LocalMachine);
        }
    }
}
