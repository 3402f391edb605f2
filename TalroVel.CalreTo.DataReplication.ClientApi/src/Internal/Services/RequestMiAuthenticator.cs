/*
 * Attaches encrypted credentials to requests for caches using AuthType.TalroVel. Passwords are
 * encrypted with a server public key kept per server URL in db.ServerEncryptionCertificates. If no
 * key is stored yet, StoreCredentials keeps the password in plain text. ApplyCredentials later
 * fetches and stores the key, then replaces the plain password with its encrypted form before
 * attaching it. A key that fails to encrypt is deleted, as is a key whose id matches the one a
 * request carried when HandleErrorAuthMethod is called. All cache changes are persisted through
 * db.Caches.Update.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using TalroVel.CalreTo.DataReplication.Messages;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    public class RequestMiAuthenticator : IRequestAuthenticator
    {
        /// <summary>
        /// Resolved against the cache's absolute URL, this gives the server URL used as the key
        /// store index; for example, a resource path /srv/data/item resolves to /srv/ on the same
        /// host.
        /// </summary>
        private const string SERVER_URL_RELATIVE_TO_RESOURCE = "..";
        private readonly IEncryptedCredentialsService CredentialsService;

        public RequestMiAuthenticator(IEncryptedCredentialsService credentialsService)
        {
            CredentialsService = credentialsService;
        }

        public bool CanHandle(Cache cache)
        {
            return cache.AuthType == AuthType.TalroVel;
        }

        public void StoreCredentials(MetaDataDb db, Cache cache, string user, string pass)
        {
            // Nothing is written when no password is given and the user is absent or unchanged. A
            // new user alone still updates the cache and leaves the stored password fields as they
            // are.
            if (pass != null || (user != null && cache.AuthUser != user))
            {
                if (pass != null)
                {
                    var encryptedPassword = tryEncryptPassword(db, cache, pass);
                    if (encryptedPassword == null)
                    {
                        // no encryption possible, store as plain text
                        cache.AuthPass = pass;
                        cache.AuthEncryptedPass = null;
                    }
                    else
                    {
                        // use the encrypted password
                        cache.AuthPass = null;
                        cache.AuthEncryptedPass = encryptedPassword;
                    }
                }
                // A null user keeps the existing one, so a password-only call does not clear it.
                cache.AuthUser = user ?? cache.AuthUser;

                db.Caches.Update(cache);
            }
        }

        public async Task ApplyCredentials(MetaDataDb db, Cache cache, AmbientAuthContext ambientContext, HttpRequestMessage request)
        {
            // Besides returning the key, this fetches and stores a missing key and encrypts a
            // plain stored password. It returns null when no key can be fetched, in which case no
            // credentials are added.
            var pubKey = await prepareEncryptionKeyAndPassword(db, cache);
            if (pubKey != null && cache.AuthEncryptedPass != null)
            {
                CredentialsService.AddEncryptedCredentialsToRequest(request, cache.AuthUser, cache.AuthEncryptedPass, pubKey.KeyId);
            }
        }

        private string tryEncryptPassword(MetaDataDb db, Cache cache, string plainTextPassword)
        {
            var serverUrl = getServerUri(cache);
            // Only reads a key that is already stored; unlike ApplyCredentials, this path never
            // fetches one from the server.
            var pubKey = db.ServerEncryptionCertificates.Read(serverUrl.ToString());
            if (pubKey == null)
            {
                // no key to encrypt, use plain text
                return null;
            }

            try
            {
                return CredentialsService.EncryptPassword(plainTextPassword, pubKey.PubKey);
            }
            catch (CryptographicException)
            {
                // key is invalid, remove it
                db.ServerEncryptionCertificates.Delete(pubKey);
                return null;
            }
        }

        private async Task<ServerEncryptionCertificate> prepareEncryptionKeyAndPassword(MetaDataDb db, Cache cache)
        {
            var serverUrl = getServerUri(cache);
            var urlString = serverUrl.ToString();
            var pubKey = db.ServerEncryptionCertificates.Read(urlString);

            if (pubKey == null)
            {
                EncryptionCertificate ret;
                try
                {
                    // Any failure while fetching the certificate is swallowed, and the request
                    // then goes out without credentials.
                    ret = await CredentialsService.GetEncryptionCertificate(serverUrl);
                }
                catch (Exception)
                {
                    // no encryption possible
                    return null;
                }
                pubKey = new ServerEncryptionCertificate()
                {
                    Host = urlString,
                    PubKey = ret.PEM,
                    KeyId = ret.Guid
                };
                // Stored under the server URL so that later requests for any resource resolving to
                // the same URL reuse it.
                db.ServerEncryptionCertificates.Insert(pubKey);
            }

            if(cache.AuthEncryptedPass == null)
            {
                try
                {
                    // With no stored password, a fixed placeholder is encrypted instead. After
                    // this block succeeds, AuthEncryptedPass is set and the plain password is
                    // cleared.
                    cache.AuthEncryptedPass = CredentialsService.EncryptPassword(cache.AuthPass ?? "--no-password--", pubKey.PubKey);
                    cache.AuthPass = null;
                    db.Caches.Update(cache);
                } 
                catch (CryptographicException)
                {
                    // key is invalid, remove
                    db.ServerEncryptionCertificates.Delete(pubKey);
                    // Unlike tryEncryptPassword, the error is rethrown here, so ApplyCredentials
                    // fails after the bad key has been removed.
                    throw;
                }
            }

            return pubKey;
        }

        public Uri getServerUri(Cache cache)
        {
            return new Uri(cache.AbsoluteUrl, SERVER_URL_RELATIVE_TO_RESOURCE);
        }

        public void HandleErrorAuthMethod(MetaDataDb db, HttpRequestMessage request, HttpResponseMessage response, Cache cache)
        {
            // The retrieved public key is no longer valid
            
            var serverUrl = getServerUri(cache);
            var pubKey = db.ServerEncryptionCertificates.Read(serverUrl.ToString());
            // The key is deleted only when the request actually carried that key's id, so a key
            // stored after the request was built is left in place.
            if (pubKey != null && pubKey.KeyId == CredentialsService.ReadKeyIdFromRequest(request))
            {
                db.ServerEncryptionCertificates.Delete(pubKey);

                if (cache.AuthEncryptedPass != null)
                {
                    // The encrypted password cannot be decrypted
                    cache.AuthEncryptedPass = null;
                    db.Caches.Update(cache);
                }
            }
        }
    }
}
