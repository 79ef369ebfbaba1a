/*
 * Stores nine constructor values for one record: three names in private fields, a duration in the
 * inherited Duration and five strings in an ApiEndpoint, each returned through a getter. The
 * parameterless constructor sets every string to "" and the duration to 0.
 */
namespace Asn1Codec
{
    internal sealed class ServiceRecord : KeyBase
    {
        private string primaryName;
        private string secondaryName;
        private string tertiaryName;
        private MelmeTro.includes.cron_rst.ApiEndpoint endpoint = new MelmeTro.includes.cron_rst.ApiEndpoint();

        /// <summary>
        /// Arguments are stored by position, not by getter name: route is returned by
        /// GetApiCategory, method by GetApiLabel, summary by GetApiKey, description by GetApiToken
        /// and parameters by GetApiSecret.
        /// </summary>
        public ServiceRecord(string method, long duration, string secondaryName, string route, string primaryName, string tertiaryName, string summary, string description, string parameters)
        {
            this.primaryName = primaryName;
            this.secondaryName = secondaryName;
            endpoint.Route = route;
            endpoint.Method = method;
            endpoint.Summary = summary;
            this.tertiaryName = tertiaryName;
            base.Duration = duration;
            endpoint.Description = description;
            endpoint.Parameters = parameters;
        }

        public ServiceRecord()
        {
            primaryName = "";
            secondaryName = "";
            endpoint.Route = "";
            endpoint.Method = "";
            endpoint.Summary = "";
            tertiaryName = "";
            base.Duration = 0L;
            endpoint.Description = "";
            endpoint.Parameters = "";
        }

        public string GetPrimaryName()
        {
            return primaryName;
        }

        public string GetSecondaryName()
        {
            return secondaryName;
        }

        public string GetApiCategory()
        {
            return endpoint.Route;
        }

        public string GetApiLabel()
        {
            return endpoint.Method;
        }

        public string GetApiKey()
        {
            return endpoint.Summary;
        }

        public string GetTertiaryName()
        {
            return tertiaryName;
        }

        public long GetDuration()
        {
            return base.Duration;
        }

        public string GetApiToken()
        {
            return endpoint.Description;
        }

        public string GetApiSecret()
        {
            return endpoint.Parameters;
        }

        public override object Clone()
        {
            // MemberwiseClone only, with no separate copy of the endpoint field.
            return MemberwiseClone();
        }
    }
}
