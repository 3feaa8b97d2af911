using Newtonsoft.Json;

namespace EldeLio.Configuration.WebInterface
{
    // Answers of the logger's /auth/* requests.

    // GET /auth/login_check: {"success": true, "data": <logged in>}
    public class LoginCheckValues
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("data")]
        public bool Data { get; set; }
    }

    // GET /auth/salts/{user}: {"success": true, "data": {"salt": "...", "transport_salt": "..."}}
    public class SaltsValues
    {
        [JsonProperty("data")]
        public SaltsData Data { get; set; }
    }

    public class SaltsData
    {
        [JsonProperty("salt")]
        public string Salt { get; set; }

        [JsonProperty("transport_salt")]
        public string TransportSalt { get; set; }
    }

    // GET /auth/login/{user}/{hash}: {"success": <accepted>}; the client checks the login with login_check afterwards.
    public class LoginValues
    {
    }

    // GET /auth/logout: {"success": true}
    public class LogoutValues
    {
    }
}
