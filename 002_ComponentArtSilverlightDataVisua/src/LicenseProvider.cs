/*
 * Decides whether a product, identified by a GUID, is licensed by reading encrypted tokens from a
 * license resource embedded in the host application's assembly. The tokens are loaded once and
 * cached. Each token is decrypted with AES using a key and IV derived from a constant and a
 * per-token salt, then split into key, GUID, level, trial flag and trial dates. LicenseTokens
 * reduces the tokens for a GUID to a LicenseLevel. Errors while loading leave an empty or partial
 * token list, and errors in IsLicensed yield false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization
{
    public class LicenseProvider
    {
        // cache license tokens so we can reuse them
        static LicenseTokens _tokens;

        #region Methods

        private static LicenseTokens GetTokens()
        {
            // The cache is filled on the first call even when the list comes back empty, so the
            // resource is not searched again afterwards.
            if (_tokens == null) _tokens = GetFileTokens();

            return _tokens;
        }

        /// <summary>
        /// Returns the end of a trial that is current right now, or DateTime.MinValue when no such
        /// trial token exists.
        /// </summary>
        public static DateTime GetTrialExpirationDate(Guid guid)
        {
            LicenseTokens tokens = GetTokens();

            if (tokens != null)
            {
                LicenseToken lt = tokens.GetTrialToken(guid);

                if (lt != null) return lt.TrialEnd;
            }

            return DateTime.MinValue;
        }

        public static bool IsLicensed(Guid guid, LicenseLevel level)
        {
            bool isLicensed = false;

            try
            {
                LicenseTokens tokens = GetTokens();
                if (tokens.Count() > 0)
                {
                    // The required level and the token level are combined bitwise: the check
                    // passes only when they share at least one set bit.
                    LicenseLevel licenseLevel = tokens.GetLicenseLevel(guid);
                    // check if license level matches the required level, or is not UNLICENSED
                    if ((level & licenseLevel) > 0) isLicensed = true;
                }
            }
            catch
            {
                // on any error the product is reported as not licensed
            }

            return isLicensed;
        }

        #endregion

        #region Private Methods

        private static LicenseTokens GetFileTokens()
        {
            LicenseTokens tokens = new LicenseTokens();

            try
            {
                // The license file is an embedded resource of the host
                // application; if it is missing, no tokens are returned
                // and the application runs in trial mode.
                
                string sLicFile = "ComponentArt.Silverlight.DataVisualization.lic";

                // Resources are searched in the assembly that defines the running Application
                // subclass, and the first name containing the license file name is used.
                Assembly assembly =
                   Application.Current.GetType().Assembly;
                string[] resources = assembly.GetManifestResourceNames();

                string name = resources.FirstOrDefault((x) => x.Contains(sLicFile));

                if (name != null)
                {
                    using (System.IO.Stream lic = assembly.GetManifestResourceStream(name))
                    {
                        XDocument licFile = XDocument.Load(lic);
                        // Tokens are added one at a time. If one fails to decrypt or parse, the
                        // catch below keeps the tokens already added and skips the rest.
                        Array.ForEach(licFile.Root.Elements("token").ToArray(),
                            x => tokens.Add(new LicenseToken(x.Value)));
                    }
                }
            }
            catch (Exception)
            {
                // if anything goes wrong, either there is no license
                // file in the XAP, the tokens are corrupted, or something
                // else has gone wrong during the reading/parsing of the license
                // file.
            }

            return tokens;
        }
        #endregion
    }

    class LicenseTokens : List<LicenseToken>
    {
        #region Methods

        internal LicenseLevel GetLicenseLevel(Guid guid)
        {
            LicenseLevel level = LicenseLevel.Unlicensed;

            // Only non-trial tokens count here; trial tokens matter only when no non-trial token
            // exists for the GUID.
            IEnumerable<LicenseToken> tokens =
                this.Where(x => x.LicenseGuid == guid && x.IsTrial == false);

            if (tokens.Count() > 0)
            {
                // pick the latest (highest)
                int highestLevel = tokens.Max(x => x.LicenseLevel);
                // A highest level of 10 maps to InTrial and 1 to NonEnterprise; any other value
                // leaves the result Unlicensed.
                switch (highestLevel)
                {
                    case 10: // License Level MASTER
                        level = LicenseLevel.InTrial;
                        break;

                    case 1: // License level NON_ENT
                        level = LicenseLevel.NonEnterprise;
                        break;
                }
            }
            else
            {
                // check if there are others open...
                if (this.Any(x => x.LicenseGuid == guid && x.IsCurrentTrial))
                {
                    level = LicenseLevel.InTrial;
                }
                else if (this.Any(x => x.LicenseGuid == guid && x.IsTrial))
                {
                    level = LicenseLevel.ExpiredTrial;
                }
            }

            return level;
        }


        internal bool HasTrial(Guid guid)
        {
            return this.Any(x => x.LicenseGuid == guid && x.IsCurrentTrial);
        }

        internal LicenseToken GetTrialToken(Guid guid)
        {
            return this.FirstOrDefault(x => x.LicenseGuid == guid && x.IsCurrentTrial);
        }

        #endregion
    }

    #region Support Classes


    abstract class TokenBase
    {
        const string SECRET = "LICENSE_SECRET_PLACEHOLDER";

        string _token = String.Empty;
        string _plaintext = String.Empty;

        internal string Token { get { return this._token; } }
        internal string PlainText { get { return this._plaintext; } }

        internal TokenBase(string token)
        {
            this._token = token;

            // Decryption runs in the constructor, so a malformed token throws while it is being
            // constructed.
            this._plaintext = StringDecrypt(this._token);
        }

        #region Encryption methods

        private static byte[] Decrypt(byte[] cipherData,
            byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream(cipherData);
            AesManaged alg = new AesManaged();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms,
                alg.CreateDecryptor(), CryptoStreamMode.Read);
            byte[] decryptedData = new Byte[cipherData.Length];
            cs.Read(decryptedData, 0, cipherData.Length);
            cs.Close();
            return decryptedData;
        }

        /// <summary>
        /// Expects base64 text whose decoded bytes end with a 16-byte salt. For example, 64 decoded
        /// bytes give 48 bytes of cipher data followed by 16 bytes of salt.
        /// </summary>
        private static string StringDecrypt(string cipherText)
        {
            byte[] keySalt = new byte[16];

            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            // last 16 bytes are the keySalt
            for (int i = cipherBytes.Length - keySalt.Length;
                i < cipherBytes.Length; i++)
                keySalt[i - (cipherBytes.Length - keySalt.Length)] =
                    cipherBytes[i];

            byte[] _cipherData = new byte
                [cipherBytes.Length - keySalt.Length];

            // remaining bytes are the data
            for (int i = 0; i < cipherBytes.Length - keySalt.Length; i++)
                _cipherData[i] = cipherBytes[i];

            // PBKDF2 over the constant and the salt. Successive GetBytes calls continue one
            // stream, so the first 32 bytes become the AES key and the next 16 the IV.
            Rfc2898DeriveBytes rfc2898 =
                new Rfc2898DeriveBytes(SECRET, keySalt);
            byte[] _decryptedData = Decrypt(_cipherData, rfc2898.GetBytes(32),
                rfc2898.GetBytes(16));

            // The plaintext is read as UTF-16 (Encoding.Unicode), so the encrypting side must
            // encode the same way.
            return Encoding.Unicode.GetString(_decryptedData, 0,
                _decryptedData.Length);
        }

        #endregion

    }

    // Product Level License String
    class LicenseToken : TokenBase
    {
        private string _licenseKey;
        private Guid _licenseGuid;
        private int _licenseLevel;

        private bool _isTrial;
        private DateTime _trialStart;
        private DateTime _trialEnd;

        public DateTime TrialEnd { get { return this._trialEnd; } }
        public DateTime TrialStart { get { return this._trialStart; } }
        public bool IsTrial { get { return this._isTrial; } }

        /// <summary>
        /// Compares against local time, with both ends inclusive; a non-trial token is never a
        /// current trial.
        /// </summary>
        public bool IsCurrentTrial
        {
            get
            {
                return _isTrial &&
                    (this._trialStart <= DateTime.Now)
                 && (DateTime.Now <= this._trialEnd);
            }
        }

        internal string LicenseKey { get { return this._licenseKey; } }
        internal Guid LicenseGuid { get { return this._licenseGuid; } }
        internal int LicenseLevel { get { return this._licenseLevel; } }

        internal LicenseToken(string token)
            : base(token)
        {
            // The plaintext fields, separated by '|', are key, GUID, integer level and trial flag.
            // A trial token needs two more fields, start and end, given as DateTime tick counts.
            string[] splitToken =
                base.PlainText.Split(new char[] { '|' });

            _licenseKey = splitToken[0];
            _licenseGuid = new Guid(splitToken[1]);
            _licenseLevel = int.Parse(splitToken[2]);
            _isTrial = bool.Parse(splitToken[3]);
            if (_isTrial)
            {
                _trialStart = new DateTime(long.Parse(splitToken[4]));
                _trialEnd = new DateTime(long.Parse(splitToken[5]));
            }
        }
    }
    #endregion

}
