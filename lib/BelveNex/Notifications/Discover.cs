using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using BelveNex.Constructs.v11;

namespace BelveNex.Notifications.Exchange
{
    /// <summary>
    /// Exchange autodiscovery: finds the Exchange Web Services address of a mailbox.
    /// </summary>
    public static class Discover
    {
        private static readonly XNamespace RequestSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006";
        private static readonly XNamespace ResponseSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";

        /// <summary>
        /// Autodiscover redirections followed at most, so servers pointing at each other cannot
        /// keep the search going.
        /// </summary>
        private const int MaxRedirections = 10;

        /// <summary>
        /// Asks the autodiscover service of the mailbox's domain (https://domain/ and then
        /// https://autodiscover.domain/, autodiscover/autodiscover.xml) for the mailbox's
        /// settings, logging in with the construct's user name (the address when it has none),
        /// password and domain name (no domain when DomainName is empty). On success it fills Url
        /// with the EWS address, Protocol with its transport, Version with the EWS version to
        /// request, and keeps the DomainName that worked. When no service answers with an EWS
        /// address, Url is left empty.
        /// </summary>
        public static void AutoDiscoverEWSUrl(EmailServerConstruct emailServer)
        {
            string emailAddress = emailServer.EmailAddress.Trim();
            string[] parts = emailAddress.Split('@');
            if (parts.Length != 2 || parts[1].Length == 0)
            {
                throw new ArgumentException("The email address has no domain.", "emailServer");
            }

            emailServer.Url = string.Empty;

            using (HttpClient client = CreateClient(emailServer))
            {
                string domain = parts[1];
                string[] candidates =
                {
                    "https://" + domain + "/autodiscover/autodiscover.xml",
                    "https://autodiscover." + domain + "/autodiscover/autodiscover.xml"
                };

                foreach (string candidate in candidates)
                {
                    if (TryDiscover(client, candidate, emailAddress, emailServer))
                    {
                        return;
                    }
                }
            }
        }

        private static HttpClient CreateClient(EmailServerConstruct emailServer)
        {
            HttpClientHandler handler = new HttpClientHandler();
            string userName = string.IsNullOrEmpty(emailServer.UserName) ? emailServer.EmailAddress : emailServer.UserName;
            handler.Credentials = string.IsNullOrEmpty(emailServer.DomainName)
                ? new NetworkCredential(userName, emailServer.Password)
                : new NetworkCredential(userName, emailServer.Password, emailServer.DomainName);
            if (emailServer.IgnoreServerCertificate)
            {
                handler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
            }

            return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
        }

        /// <summary>
        /// Follows the service's redirections (to another address or another mailbox) and reads
        /// the answer. False when the service does not answer or answers without an EWS address.
        /// </summary>
        private static bool TryDiscover(HttpClient client, string url, string emailAddress, EmailServerConstruct emailServer)
        {
            for (int i = 0; i <= MaxRedirections; i++)
            {
                XElement account = Request(client, url, emailAddress);
                if (account == null)
                {
                    return false;
                }

                string action = (string)account.Element(ResponseSchema + "Action");
                if (action == "redirectUrl")
                {
                    url = (string)account.Element(ResponseSchema + "RedirectUrl");
                }
                else if (action == "redirectAddr")
                {
                    emailAddress = (string)account.Element(ResponseSchema + "RedirectAddr");
                }
                else
                {
                    return ReadSettings(account, emailServer);
                }

                if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(emailAddress))
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Posts the autodiscover request; the Account element of the answer, or null when the
        /// service cannot be reached or does not answer with settings.
        /// </summary>
        private static XElement Request(HttpClient client, string url, string emailAddress)
        {
            XDocument request = new XDocument(
                new XElement(RequestSchema + "Autodiscover",
                    new XElement(RequestSchema + "Request",
                        new XElement(RequestSchema + "EMailAddress", emailAddress),
                        new XElement(RequestSchema + "AcceptableResponseSchema", ResponseSchema.NamespaceName))));

            try
            {
                using (StringContent content = new StringContent(request.ToString(), Encoding.UTF8, "text/xml"))
                using (HttpResponseMessage response = client.PostAsync(url, content).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }

                    XDocument answer = XDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                    return answer.Descendants(ResponseSchema + "Account").FirstOrDefault();
                }
            }
            catch (HttpRequestException)
            {
                return null;
            }
            catch (TaskCanceledException)
            {
                return null;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the EWS address of the internal Exchange protocol, else of the external one.
        /// </summary>
        private static bool ReadSettings(XElement account, EmailServerConstruct emailServer)
        {
            XElement[] protocols = account.Elements(ResponseSchema + "Protocol").ToArray();
            foreach (string type in new[] { "EXCH", "EXPR" })
            {
                XElement protocol = protocols.FirstOrDefault(p => (string)p.Element(ResponseSchema + "Type") == type);
                string ewsUrl = protocol == null ? null : (string)protocol.Element(ResponseSchema + "EwsUrl");
                Uri uri;
                if (!string.IsNullOrEmpty(ewsUrl) && Uri.TryCreate(ewsUrl, UriKind.Absolute, out uri))
                {
                    emailServer.Url = ewsUrl;
                    emailServer.Protocol = uri.Scheme;
                    // Every Exchange server with EWS accepts requests of the 2007 SP1 schema.
                    emailServer.Version = ExchangeVersion.Exchange2007_SP1;
                    return true;
                }
            }

            return false;
        }
    }
}
