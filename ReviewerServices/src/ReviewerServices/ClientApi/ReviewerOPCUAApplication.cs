/*
 * Configures and starts the OPC UA application instance: certificates are created automatically, a
 * BouncyCastle security provider is installed, and untrusted certificates are rejected.
 */
using NormeTra.UaBase;

namespace ReviewerServices.ClientApi
{
    public static class ReviewerOPCUAApplication
    {
        public static ApplicationInstanceBase OpcUaApplication()
        {
            ApplicationInstanceBase app = ApplicationInstanceBase.Default;
            app.AutoCreateCertificate = true;
            BouncyCastleSecurityProvider bouncyCastleSecurityProvider = new BouncyCastleSecurityProvider();
            app.SecurityProvider = bouncyCastleSecurityProvider;
            app.UntrustedCertificate += new UntrustedCertificateEventHandler(Application_UntrustedCertificate);
            app.Start();
            return app;
        }

        private static void Application_UntrustedCertificate(object sender, UntrustedCertificateEventArgs e)
        {
            // Setting both Accept and Persist to false refuses every untrusted certificate and
            // stores none of them.
            e.Accept = false;
            e.Persist = false;
        }
    }
}
