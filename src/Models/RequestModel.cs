/*
 * Pairs a success flag with an untyped payload, both set by the constructor.
 */
namespace ZalteTec.Models
{
    public class RequestModel
    {

        public bool Success;

        public object Data;

        public RequestModel(bool success, object data)
        {
            Success = success;
            Data = data;
        }
    }
}
