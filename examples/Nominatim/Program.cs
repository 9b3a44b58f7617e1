// Example: reverse lookup of LAT LON in LANGUAGE through NominatimUtility, against NOMINATIM_SERVER.
using System;
using System.Globalization;
using System.Threading.Tasks;
using PeldaRen.Utilities.Shared;

namespace PeldaRen.Examples.Nominatim
{
	public static class Program
	{
		/// <summary>
		/// Exit codes: 2 for a wrong argument count, 1 for any failure (including an unparsable
		/// coordinate or a failed request), and 0 on success.
		/// </summary>
		public static async Task<int> Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.Error.WriteLine("usage: Nominatim LAT LON LANGUAGE");
				return 2;
			}
			try
			{
				// Invariant culture makes "47.5" mean 47.5 on every device locale.
				double latitude = double.Parse(args[0], CultureInfo.InvariantCulture);
				double longitude = double.Parse(args[1], CultureInfo.InvariantCulture);
				Console.WriteLine($"url: {NominatimUtility.GetUrlForRequest(latitude, longitude, args[2])}");
				// The same response text feeds both the country code and the place name below.
				string details = await NominatimUtility.GetDetails(latitude, longitude, args[2]);
				Console.WriteLine($"country: {NominatimUtility.GetCountryCode(details)}");
				Console.WriteLine($"place: {NominatimUtility.GetDisplayName(details)}");
				return 0;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex.Message);
				return 1;
			}
		}
	}
}
