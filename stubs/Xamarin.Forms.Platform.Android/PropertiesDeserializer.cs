// Stand-in for the Android platform's IDeserializer: Application.Properties kept in a file in the
// app's private folder.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class PropertiesDeserializer : IDeserializer
    {
        private static string PropertyStore => Path.Combine(Phone.AppFolder, "PropertyStore.forms");

        private static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(PropertyStore)) return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = File.OpenRead(PropertyStore))
            {
                // A damaged store file throws here; the platform's reader catches that and gives
                // null.
                return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = File.Create(PropertyStore))
            {
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            }
            return Task.FromResult(true);
        }
    }
}
