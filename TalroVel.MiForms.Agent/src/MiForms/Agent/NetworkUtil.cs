/*
 * Copies connection settings from the prefs.xml file in a given directory onto a webservice
 * interface before it makes requests. Two methods do the same mapping, one for the main server
 * interface and one for the POD interface, reading host, HTTPS flag, port, URL prefix, customer
 * name, timeout and proxy settings from the same keys. The port key depends on the HTTPS flag, and
 * an explicit proxy host and port are applied only when default proxy use is turned off. A null
 * interface leaves everything untouched.
 */
using System.IO;

using TalroVel.MiForms.Client;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.POD;
using TalroVel.MiForms;

namespace TalroVel.MiForms.Agent
{
    /// <summary>
    /// Summary description for NetworkUtil.
    /// </summary>
    class NetworkUtil
    {
        private NetworkUtil()
        {
        }

        /// <summary>
        /// Names server operations, from verification and template downloads to session, user,
        /// license, configuration and update calls.
        /// </summary>
        internal enum Method
        {
            VerifyServer,
            VerifyLogin,
            UploadFormTemplate,
            GetFormTemplatesForUser,
            GetFormTemplateRevisionDescription,
            GetFormTemplateRevisionSize,
            GetFormTemplateRevision,
            GetFormTemplateRevisionChunk,
            GetRelatedFile,
            GetFormTemplatePageBackgroundImage,
            UploadSession,
            ConfirmUploadedSession,
            GetActiveSessionsForUser,
            LockSession,
            UnlockSession,
            GetSessionThumbnail,
            GetSessionThumbnails,
            GetSessionSize,
            GetSession,
            GetSessionChunk,
            GetUsers,
            GetGroups,
            AllowPasswordChanges,
            ChangePassword,
            IsAdmin,
            GetGroupsForUser,
            GetUserDemographicFields,
            GetGroupDemographicFields,
            AddUser,
            AddGroup,
            LicenseUpdate_Supported,
            LicenseUpdate_Expiration,
            LicenseUpdate_GetLicense,
            ClientUpdate_Supported,
            ClientUpdate_Version,
            CheckConnection,
            ChangeSessionQueue,
            AgentConfig_Date,
            AgentConfig_Get,
            ClientUpdate_GetClient
        }

        /// <summary>
        /// The interface is passed by ref but only its settings are changed, never the reference
        /// itself; a new store over prefs.xml is created on each call.
        /// </summary>
        internal static void SetupNetworkRequest( string baseDir, ref WebserviceInterfaceEx serverInterfaceEx )
        {
            if( serverInterfaceEx != null )
            {
                string filePath = "";
                filePath = Path.Combine( baseDir, "prefs.xml" );
                XMLValueStore store = new XMLValueStore ( filePath );

                serverInterfaceEx.NetworkSettings.Server	= store.Get ( "Network_HostName" );
                serverInterfaceEx.NetworkSettings.SSL		= store.GetBool ( "Network_UseHTTPS" );
                // The HTTPS flag picks the key: true reads Network_SecurePort, false reads
                // Network_Port, so both entries can coexist in the file.
                if( serverInterfaceEx.NetworkSettings.SSL )
                {
                    serverInterfaceEx.NetworkSettings.Port		= store.GetNumber( "Network_SecurePort" );
                }
                else
                {
                    serverInterfaceEx.NetworkSettings.Port		= store.GetNumber( "Network_Port" );
                }
                // URL prefix falls back to MFS.
                serverInterfaceEx.NetworkSettings.URLPrefix	= store.Get ( "Network_Path", "MFS" );

                serverInterfaceEx.Credentials.CustomerName	= store.Get ( "Network_CustomerName" );

                // Timeout falls back to 90 when prefs.xml gives no value.
                serverInterfaceEx.NetworkSettings.Timeout	= store.GetNumber( "Network_Timeout", 90 );

                // Default proxy use stays on unless Network_DefaultProxy is false; only then are
                // proxy host and port read, so stored proxy values are ignored while the default
                // is on.
                if( !store.GetBool ( "Network_DefaultProxy", true ) )
                {
                    serverInterfaceEx.NetworkSettings.UseDefaultProxySettings	= false;

                    serverInterfaceEx.NetworkSettings.ProxyServer			= store.Get ( "Network_ProxyServer" );
                    serverInterfaceEx.NetworkSettings.ProxyPort			= store.GetNumber( "Network_ProxyPort" );
                }
                else
                {
                    serverInterfaceEx.NetworkSettings.UseDefaultProxySettings	= true;
                }

                // Proxy credentials are copied in both branches, so they also reach the interface
                // when the default proxy is used.
                serverInterfaceEx.NetworkSettings.ProxyUsername		= store.Get ( "Network_ProxyUsername" );
                serverInterfaceEx.NetworkSettings.ProxyPassword		= store.Get ( "Network_ProxyPassword" );
            }
        }

        /// <summary>
        /// Mirrors SetupNetworkRequest key for key for the POD interface; a change to one mapping
        /// needs the same change in the other to keep both clients on one server configuration.
        /// </summary>
        internal static void SetupPODNetworkRequest( string baseDir, ref PODWebserviceInterfaceEx serverInterfaceEx )
        {
            if( serverInterfaceEx != null )
            {
                string filePath = "";
                filePath = Path.Combine( baseDir, "prefs.xml" );
                XMLValueStore store = new XMLValueStore ( filePath );

                serverInterfaceEx.NetworkSettings.Server = store.Get ( "Network_HostName" );
                serverInterfaceEx.NetworkSettings.SSL = store.GetBool ( "Network_UseHTTPS" );
                if( serverInterfaceEx.NetworkSettings.SSL )
                {
                    serverInterfaceEx.NetworkSettings.Port = store.GetNumber( "Network_SecurePort" );
                }
                else
                {
                    serverInterfaceEx.NetworkSettings.Port = store.GetNumber( "Network_Port" );
                }
                serverInterfaceEx.NetworkSettings.URLPrefix = store.Get ( "Network_Path", "MFS" );

                serverInterfaceEx.Credentials.CustomerName = store.Get ( "Network_CustomerName" );

                serverInterfaceEx.NetworkSettings.Timeout = store.GetNumber( "Network_Timeout", 90 );

                if( !store.GetBool ( "Network_DefaultProxy", true ) )
                {
                    serverInterfaceEx.NetworkSettings.UseDefaultProxySettings = false;

                    serverInterfaceEx.NetworkSettings.ProxyServer = store.Get ( "Network_ProxyServer" );
                    serverInterfaceEx.NetworkSettings.ProxyPort = store.GetNumber( "Network_ProxyPort" );
                }
                else
                {
                    serverInterfaceEx.NetworkSettings.UseDefaultProxySettings = true;
                }

                serverInterfaceEx.NetworkSettings.ProxyUsername = store.Get ( "Network_ProxyUsername" );
                serverInterfaceEx.NetworkSettings.ProxyPassword = store.Get ( "Network_ProxyPassword" );
            }
        }
    }
}
