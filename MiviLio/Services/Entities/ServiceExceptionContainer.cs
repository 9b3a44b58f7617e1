/*
 * Turns an error body from the web service into a typed exception: IsException screens the raw
 * text, FromString reads the JSON fields and Handle throws.
 */
namespace MiviLio.Services.Entities
{
    using MiviLio.Entities;
    using Newtonsoft.Json;

    public class ServiceExceptionContainer
    {
        public string Message { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionType { get; set; }
        public string StackTrace { get; set; }

        internal static ServiceExceptionContainer FromString(string result)
        {
            return JsonConvert.DeserializeObject<ServiceExceptionContainer>(result);
        }

        internal ServiceExceptionContainer Handle()
        {
            // Only an exact match on this full type name becomes FileNotUniqueException; any other
            // type, null included, becomes UnknownServiceException, so Handle never returns
            // normally.
            if(this.ExceptionType == "PeldaRen.Entities.FileNotUniqueException")
            {
                throw new FileNotUniqueException(ExceptionMessage);
            }
            else
            {
                throw new UnknownServiceException(ExceptionMessage);
            }            
        }

        internal static bool IsException(string result)
        {
            // Substring test anywhere in the body, case-sensitive.
            return result.Contains("Exception");
        }
    }
}
