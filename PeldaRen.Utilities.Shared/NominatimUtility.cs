/*
 * Does reverse geocoding against a Nominatim server. GetUrlForRequest builds the query from
 * Constants.Nominatim, and GetDetails sends it with the configured User-Agent and returns the raw
 * JSON text. GetCountryCode and GetDisplayName each re-parse that text for one field, so a single
 * fetch can be read several times.
 */
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

// reference documentation: https://wiki.openstreetmap.org/wiki/Nominatim#Parameters

namespace PeldaRen.Utilities.Shared
{
	public static class NominatimUtility
	{
		#region Methods

		public static string GetUrlForRequest(double latitude, double longitude, string languageCode)
		{
			string format = $"{Constants.Nominatim.Parameter.Format}={Constants.Nominatim.Format.Json}";
			string language = $"{Constants.Nominatim.Parameter.Language}={languageCode}";
			// The invariant culture keeps a dot as the decimal separator; under a culture such as
			// German, 47.5 would otherwise become "47,5".
			string lat = $"{Constants.Nominatim.Parameter.Latitude}={latitude.ToString(CultureInfo.InvariantCulture)}";
			string lon = $"{Constants.Nominatim.Parameter.Longitude}={longitude.ToString(CultureInfo.InvariantCulture)}";
			// For (47.5, 19.04, "en") this gives BaseUrl +
			// "&format=jsonv2&accept-language=en&lat=47.5&lon=19.04". languageCode is inserted
			// without URL encoding.
			return $"{Constants.Nominatim.BaseUrl}&{format}&{language}&{lat}&{lon}";
		}

		public static async Task<string> GetDetails(double latitude, double longitude, string languageCode)
		{
			// A new client is made per call and disposed after it.
			using HttpClient client = new HttpClient();

			client.DefaultRequestHeaders.UserAgent.ParseAdd(Constants.Nominatim.UserAgent);

			string requestUrl = GetUrlForRequest(latitude, longitude, languageCode);

			return await client.GetStringAsync(requestUrl);
		}

		public static string GetCountryCode(string rawResult)
		{
			// JObject.Parse throws if the text is not a JSON object.
			JObject json = JObject.Parse(rawResult);
			return json.SelectToken("address.country_code").Value<string>();
		}

		public static string GetDisplayName(string rawResult)
		{
			JObject json = JObject.Parse(rawResult);
			return json.SelectToken("display_name").Value<string>();
		}

		#endregion
	}
}
