/*
 * Shared response envelope with a status flag and an error code. The generic form adds a typed
 * Data payload.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models {
    public class WebApiData : IErrorCodeData {
        public bool Status { get; set; }
        public ErrorCodes Error { get; set; }
    }

    public class WebApiData<T> : WebApiData {
        public T Data { get; set; }
    }
}
