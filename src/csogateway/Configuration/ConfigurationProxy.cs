/*
 * Provides one lazily created holder for the gateway's configuration section, which is read
 * through ConfigurationManager under the name CsoGatewayConfigSection. When the application
 * configuration has no such section, a default-constructed section is used instead, so callers can
 * use Instance.CsoGatewayConfig without a null check.
 */
using System.Configuration;

namespace ca.veltania.csogateway.Configuration
{
    class ConfigurationProxy
    {
        private static ConfigurationProxy instance;
        CsoGatewayConfigSection csoGatewayConfig;

        internal static ConfigurationProxy Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ConfigurationProxy();
                }
                return instance;
            }
        }

        internal CsoGatewayConfigSection CsoGatewayConfig
        {
            get { return csoGatewayConfig; }
        }

        private ConfigurationProxy()
        {
            // GetSection is called once to test and again to cast; a section of another type would
            // make the cast throw.
            if (ConfigurationManager.GetSection("CsoGatewayConfigSection") != null)
            {
                this.csoGatewayConfig = (CsoGatewayConfigSection)ConfigurationManager.GetSection("CsoGatewayConfigSection");
            }
            else
            {
                this.csoGatewayConfig = new CsoGatewayConfigSection();
            }            
        }
    }
}
