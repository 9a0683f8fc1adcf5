/*
 * Holds the account name and encrypted password the logon page impersonates. The password stays as
 * bytes and is decrypted again on every read of DecUserPass.
 */
using System.Text;

namespace AuthAnvilWebLogon
{
       public class AAImpersonationContainer
    {
        private string userName;
        private byte[] userPass;
        private string decUserPass;

        public string UserName
        {
            set
            {
                userName = value;
            }
            get
            {
                return userName;
            }
        }

        public byte[] UserPass
        {
            set
            {
                userPass = value;
            }
            get
            {
                return userPass;
            }

        }

        public string DecUserPass
        {
            get
            {
                return DecryptUserPass(userPass);
            }
        }


      /// <summary>
      /// Builds a DPAPIClass with the machine-store option and a fixed entropy of the UTF-8 bytes
      /// of "1". It decrypts the bytes and reads the result as UTF-8, so the stored secret must be
      /// UTF-8 text.
      /// </summary>
      string DecryptUserPass(byte[] uPass)
        {
            byte[] decryptedUserPass;
            byte[] entropy = Encoding.UTF8.GetBytes("1");
            DPAPIClass protect = new DPAPIClass(DPAPIClass.Store.USE_MACHINE_STORE);

            decryptedUserPass = protect.Decrypt(uPass, entropy);

            return System.Text.Encoding.UTF8.GetString(decryptedUserPass);
        }

    }
}
