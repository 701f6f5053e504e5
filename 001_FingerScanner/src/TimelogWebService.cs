using dradavo.Desktop.FingerScanner.TimelogService;
using System.ServiceModel;
using System.ServiceModel.Channels;

public class TimelogWebService
{
    static ServiceMainClient newClient = null;

    private TimelogWebService()
    {
    }

    /// <summary>
    /// Builds a fresh client on every call and points it at the configured timelog address,
    /// overwriting the shared field.
    /// </summary>
    public static ServiceMainClient GetClient()
    {
        //Reassign new instance to resolve the client connection problem after the reader is reset.
        newClient = new ServiceMainClient();
        newClient.Endpoint.Address = new EndpointAddress(AppConfig.TimelogWebserviceAddress);
        return newClient;
    }
}
